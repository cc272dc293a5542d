/*
 * Builds GameObjects in this process, attaches the components under test, and calls
 * EngineLoop.Frame wherever per-frame code must run. The tests change state that other tests also
 * read: the Photon settings, an environment variable and files under persistentDataPath. The
 * engine collection keeps xUnit from running them in parallel with the other tests in that
 * collection. The chat test puts the Chat AppId back, and each test destroys what it built and
 * then runs a frame.
 */
using System.IO;
using Photon.Pun;
using StbImageSharp;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Components that no screen places in the main scene, built in code as a scene would hold them and run by
// the engine's frames in this process.
[Collection("engine")]
public class ComponentTests
{
    static readonly string Avatar = Path.Combine(GameRun.Root, "stubs/Backend/data/avatar.png");

    static T Add<T>(string name, Component parent = null) where T : Component
    {
        var gameObject = new GameObject(name);
        // The parent is tested with the engine object's bool conversion, so with the default null
        // parent the object stays at the root.
        if (parent) gameObject.transform.SetParent(parent.transform);
        return gameObject.AddComponent<T>();
    }

    [Fact]
    public void ChatComponentsShowTheChannelAndWarnWithoutAnAppId()
    {
        var chat = Add<ChatGui>("ChatGui");
        chat.CurrentChannelText = Add<Text>("Channel", chat);
        var selector = Add<ChannelSelector>("Selector", chat);
        var label = Add<Text>("Label", selector);
        selector.SetChannel("general");
        ((IPointerClickHandler)selector).OnPointerClick(new PointerEventData());
        Assert.Equal(("general", "general"), (label.text, chat.CurrentChannelText.text));

        var checker = Add<ChatAppIdCheckerUI>("Checker", chat);
        checker.Description = label;
        var settings = PhotonNetwork.PhotonServerSettings.AppSettings;
        var appId = settings.AppIdChat;
        settings.AppIdChat = "";
        // The checker acts only when a frame runs, so each change of the AppId is followed by a
        // frame before the label is read. An empty id gives the warning, and a set id gives empty
        // text.
        EngineLoop.Frame();
        Assert.Contains("WARNING:</Color>\nPlease setup a Chat AppId", label.text);
        settings.AppIdChat = "chat-app";
        EngineLoop.Frame();
        Assert.Equal("", label.text);
        // Restores the shared settings so that later tests see the original Chat AppId.
        settings.AppIdChat = appId;
        Object.Destroy(chat.gameObject);
        EngineLoop.Frame();
    }

    [Fact]
    public void RaycastsHitOnlyWhileActiveInHierarchy()
    {
        var panel = new GameObject("Panel");
        var filter = Add<IgnoreUiRaycastWhenInactive>("Button", panel.transform);
        // The camera argument is null. Only the parent panel's active state changes between the
        // two checks.
        Assert.True(filter.IsRaycastLocationValid(new Vector2(1, 1), null));
        panel.SetActive(false);
        Assert.False(filter.IsRaycastLocationValid(new Vector2(1, 1), null));
        Object.Destroy(panel);
        EngineLoop.Frame();
    }

    [Fact]
    public void PickHoldersSaveAndPreviewThePickedPicture()
    {
        // Keeps a data path that is already set; otherwise it uses a folder under the temp
        // directory.
        System.Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH",
            System.Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "quiz-components"));
        var saved = Path.Combine(Application.persistentDataPath, "image.png");
        // Deleting first means the width check reads a file written by this run. File.Delete does
        // not throw when the file is missing.
        File.Delete(saved);
        var handler = Add<WebRequestHandler>("WebRequestHandler");
        var pan = Add<Image>("PanPic").gameObject.AddComponent<PanPickHolder>();
        NativeGallery.NextPick = Avatar;
        pan.OpenGallery();
        Assert.Equal(8, ImageResult.FromMemory(File.ReadAllBytes(saved)).Width);

        var picture = Add<Image>("ProfilePic");
        var profile = picture.gameObject.AddComponent<ProfilePictureHolder>();
        // This OpenGallery comes without NextPick being set again, and it leaves overrideSprite
        // null. Only after NextPick is set to the avatar does the picture get an 8 by 8 sprite.
        profile.OpenGallery();
        Assert.Null(picture.overrideSprite);
        NativeGallery.NextPick = Avatar;
        profile.OpenGallery();
        Assert.Equal((8, 8), (picture.overrideSprite.texture.width, picture.overrideSprite.texture.height));
        // The picture's object also carries the ProfilePictureHolder, so destroying these three
        // objects removes everything the test built.
        foreach (Component c in new Component[] { handler, pan, picture }) Object.Destroy(c.gameObject);
        EngineLoop.Frame();
    }
}
