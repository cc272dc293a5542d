/*
 * Holds the account section of the profile screen: name and contact labels, money labels and the
 * share, help and withdraw buttons. The constructor finds each widget by name under the given
 * screen. AddListener and RemoveListner connect each button to a private handler that invokes a
 * public Action the owner assigns. UpdateProfile fills the name and contact labels from login data
 * and the amounts from ProfileData, rounding each to two decimals when it parses as a number.
 * Profile creates this object, calls UpdateProfile after its profile reply and adds or removes
 * these listeners together with its own.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class ProfileUI
{

  private TextMeshProUGUI playerName;
  private TextMeshProUGUI phone;
  private TextMeshProUGUI totalbalance;
  private TextMeshProUGUI totalWinAmount;
  private TextMeshProUGUI depositAmount;
  private TextMeshProUGUI bonusCash;
  private TextMeshProUGUI email;
  private TextMeshProUGUI mobile;

  private Button withdrawButton;
  private Button shareandearnButton;
  private Button whatsappButton;
  private Button emailButton;
  private Button instaButton;
  private Button shareButton;
  private Button needHelpButton;

  /// <summary>
  /// Each action defaults to a no-op so a click does nothing until the owner assigns a handler.
  /// </summary>
  public Action OnClickWithdrawButton = () =>
  {

  };

  public Action OnClickAddMoneyButton = () =>
  {

  };

  public Action OnClickWhatsappButton = () =>
  {

  };

  public Action OnClickEmailButton = () =>
  {

  };
  public Action OnClickInstaButton = () =>
  {

  };

  public Action OnClickShareButton = () =>
  {

  };

  public Action OnClickShareEarnButton = () =>
  {

  };

  public Action OnClickHelpButton = () =>
  {

  };

  public ProfileUI(Transform screen)
  {
    playerName = screen.Find("PlayerName", true).GetComponent<TextMeshProUGUI>();
    phone = screen.Find("Phone", true).GetComponent<TextMeshProUGUI>();
    totalbalance = screen.Find("TotalBalance", true).GetComponent<TextMeshProUGUI>();
    totalWinAmount = screen.Find("TotalWinningamount", true).GetComponent<TextMeshProUGUI>();
    depositAmount = screen.Find("TotalDepositamount", true).GetComponent<TextMeshProUGUI>();
    bonusCash = screen.Find("BonusCash", true).GetComponent<TextMeshProUGUI>();
    email = screen.Find("Email", true).GetComponent<TextMeshProUGUI>();
    mobile = screen.Find("Mobile", true).GetComponent<TextMeshProUGUI>();
    withdrawButton = screen.Find("Withdraw", true).GetComponent<Button>();
    // Profile also finds Shareandearn under the same root and listens on it, so one click runs
    // both OnClickShareEarnButton and Profile's refer handler.
    shareandearnButton = screen.Find("Shareandearn", true).GetComponent<Button>();
    whatsappButton = screen.Find("WhatsappIcon", true).GetComponent<Button>();
    emailButton = screen.Find("EmailIcon", true).GetComponent<Button>();
    instaButton = screen.Find("InstaIcon", true).GetComponent<Button>();
    shareButton = screen.Find("ShareIcon", true).GetComponent<Button>();
    needHelpButton = screen.Find("needhelptext", true).GetComponent<Button>();

  }

  /// <summary>
  /// Must be paired with RemoveListner; adding twice without removing makes each click fire its
  /// action twice.
  /// </summary>
  public void AddListener()
  {
    withdrawButton.onClick.AddListener(OnclickWithdraw);
    shareandearnButton.onClick.AddListener(OnClickShareEarn);
    whatsappButton.onClick.AddListener(OnClickWhatsapp);
    emailButton.onClick.AddListener(OnClickEmail);
    instaButton.onClick.AddListener(OnClickInsta);
    shareButton.onClick.AddListener(OnClickShare);
    needHelpButton.onClick.AddListener(OnClickHelp);
  }
  public void RemoveListner()
  {
    withdrawButton.onClick.RemoveListener(OnclickWithdraw);
    shareandearnButton.onClick.RemoveListener(OnClickShareEarn);
    whatsappButton.onClick.RemoveListener(OnClickWhatsapp);
    emailButton.onClick.RemoveListener(OnClickEmail);
    instaButton.onClick.RemoveListener(OnClickInsta);
    shareButton.onClick.RemoveListener(OnClickShare);
    needHelpButton.onClick.RemoveListener(OnClickHelp);
  }

  private void OnclickWithdraw()
  {
    OnClickWithdrawButton();
  }

  private void OnClickShare()
  {
    OnClickShareButton();
  }

  private void OnClickShareEarn()
  {
    OnClickShareEarnButton();
  }

  private void OnClickWhatsapp()
  {
    OnClickWhatsappButton();
  }
  private void OnClickEmail()
  {
    OnClickEmailButton();
  }

  
  private void OnClickInsta()
  {
    OnClickInstaButton();
  }
  private void OnClickHelp()
  {
    OnClickHelpButton();
  }
  /// <summary>
  /// Rounds to two places and drops trailing zeros: 12.3456 becomes 1234.56, rounds to 1235 and
  /// shows "12.35", while 10.5 shows "10.5". Parsing and ToString both follow the current culture's
  /// decimal separator.
  /// </summary>
  private string RoundToTwo(float num){
    return ((float)System.Math.Round(num*100f)/100f).ToString();
  }
  public void UpdateProfile(ProfileData data, LoginData loginData)
  {
    // The name shown comes from login data, not ProfileData.name.
    playerName.text = loginData.full_name;
    phone.text = loginData.phone;
    // With cash "150.5", winnings "20" and bonus "5.25", all three parse and the balance shows
    // 175.75; if any one fails, only the cash text is shown.
    float cash, win, bonus;
    // The total is cash + winnings + bonus, as on the home screen. Text that does not parse as a number
    // is shown trimmed as sent; a null string would throw here.
    totalbalance.text = float.TryParse(data.total_cash_amount, out cash) && float.TryParse(data.total_winning_amount, out win) && float.TryParse(data.cash_bonus_amount, out bonus)
      ? RoundToTwo(cash + win + bonus) : data.total_cash_amount.Trim();
    float winnings;
    totalWinAmount.text = float.TryParse(data.total_winning_amount, out winnings)? RoundToTwo(winnings):data.total_winning_amount.Trim();
    float deposit;
    // The deposited amount is the cash balance, total_cash_amount.
    depositAmount.text = float.TryParse(data.total_cash_amount, out deposit)? RoundToTwo(deposit):data.total_cash_amount.Trim();
    float cashBonus;
    bonusCash.text = float.TryParse(data.cash_bonus_amount, out cashBonus)? RoundToTwo(cashBonus):data.cash_bonus_amount.Trim();
    email.text = loginData.email;
    // The mobile and phone labels both show loginData.phone.
    mobile.text = loginData.phone;
  }
}
