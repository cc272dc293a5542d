/*
 * Shows the user's invite code and referral bonus, read once from DataContainer.ProfileData when
 * the screen is built. It also hands both values to the invite button's sharing component for the
 * shared text.
 */
using UnityEngine;

using TMPro;
using UnityEngine.UI;

public class ReferEarnScreen : Screen
{

  private TextMeshProUGUI code;
  private TextMeshProUGUI money;
  private NativeAndroidTextSharingInUnity share;

  public ReferEarnScreen(Transform screenContainer) : base(screenContainer)
  {
    code = screen.transform.Find("Code", true).GetComponent<TextMeshProUGUI>();
    code.text = DataContainer.ProfileData.invite_friend_code;

    NativeAndroidTextSharingInUnity invite = screen.transform.Find("InviteFriendButton", true).GetComponent<NativeAndroidTextSharingInUnity>();
    invite.couponcode = DataContainer.ProfileData.invite_friend_code;
    invite.cashback = DataContainer.ProfileData.referal_bonus;

    money = screen.transform.Find("MoneyLine", true).GetComponent<TextMeshProUGUI>();
    // A null referal_bonus adds nothing to the string, leaving "Rs  for FREE".
    money.text = "For every Refer you both will get Rs " + DataContainer.ProfileData.referal_bonus + " for FREE";
  }
  protected override string ScreenName => "Refer&EarnScreen";
}
