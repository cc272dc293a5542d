/// <summary>
/// One-shot uploader of the user's profile picture, as ImageBankUploader does for the bank form.
/// </summary>
public class ImageUploaderProfile : ImageFormUploader<ImageUploaderProfile, ImageTypeProfile>
{
    public ImageUploaderProfile SetUserID(string userId)
    {
        fields.Add(("user_id", userId));
        return this;
    }
}

/// <summary>
/// The profile picture's encoding; its lower-case name is also the file extension and MIME subtype.
/// </summary>
public enum ImageTypeProfile
{
    PNG,
    JPG
}
