/*
 * Shows the detailed result of one battle. It also runs scheduled tasks queued in
 * ApplicationManager once hangar data processing completes. Open fills the window from a battle:
 * outcome, kills and deaths, efficiency, and the experience and credits for the standard and
 * advanced licence, styled by the user's premium flag. GetBonus shows an ad, then asks the backend
 * for the battle's bonus. On success it adds a share of the rewards locally, refreshes the hangar
 * and reopens the window with the returned battle. The first instance to wake is published as
 * Instance for other code to reach.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using System.Globalization;

public class UIDetailedBattleResult : UIWindow
{
    [Header("OTHER")]
    public GameObject victoryLabel;
    public GameObject defeatLabel;
    public Text pilotLabel;
    public Text dateLabel;
    public Text durationLabel;
    public Text shipsDestroyedLabel;
    public Text shipsLostLabel;
    public Text efficiencyLabel;

    [Header("STANDARD AND ADVANCED LICENSE EXP AND CREDITS")]
    public Color standardTextColor;
    public Color advancedTextColor;
    public Color deactivatedTextColor;

    public Text standardLabel;
    public Text standardExpLabel;
    public Text standardCRLabel;

    public Text advancedLabel;
    public Text advancedExpLabel;
    public Text advancedCRLabel;

    public GameObject standardBackground;
    public GameObject advancedBackground;

    public Button standardBonusButton;
    public Button advancedBonusButton;
    public Button activateAdvancedButton;

    /// <summary>
    /// The battle last passed to Open; the bonus request uses its _id.
    /// </summary>
    private HttpBattle m_currentBattle;

    /// <summary>
    /// Holds the first instance that woke; later instances leave it alone, and it is cleared only
    /// when that same instance is destroyed.
    /// </summary>
    public static UIDetailedBattleResult Instance { get; private set; }

    public override void Awake()
    {
        if(Instance == null)
        {
            Instance = this;
        }

        Hangar.onDataProcessComplete += OnDataProcessComplete;

        base.Awake();
    }

    public void OnDestroy()
    {
        if(Instance == this)
        {
            Instance = null;
        }

        Hangar.onDataProcessComplete -= OnDataProcessComplete;
    }

    public void OnDataProcessComplete()
    {
        // Runs only when tasks are queued. They are handled after the processing overlay has
        // appeared and the hangar has refreshed for the battle notification.
        if(ApplicationManager.Instance.scheduledTasks.Count > 0)
        {
            UIGlobalOverlayProcessing.Show(BackendManager.GetDescriptionByCode("hangar-data-processing"), 1f, 0.5f, () =>
            {
                Hangar.UpdateForBattleNotification(() =>
                {
                    Debug.Log("Sheduled tasks count " + ApplicationManager.Instance.scheduledTasks.Count);
                    foreach(var pair in ApplicationManager.Instance.scheduledTasks)
                    {
                        switch(pair.Key)
                        {
                            case "battleId":
                            {
                                // A battleId task carries the battle id as its value, which is
                                // looked up in the cached user info and opened.
                                Instance.Open(UserManager.Instance.userInfo.GetBattle(pair.Value.ToString()));
                            }
                            break;

                            // These store product keys carry PurchaseEventArgs as their value,
                            // which are handed back to StoreManager to check the purchase.
                            case "1400cry":
                            case "2900cry":
                            case "6075cry":
                            case "16000cry":
                            case "34000cry":
                            {
                                StoreManager.Instance.CheckPurchase((PurchaseEventArgs)pair.Value);
                            }
                            break;
                        }
                    }

                    // The queue is emptied after the loop so the same tasks are not run on the
                    // next completion; assigning it inside the foreach would disturb the
                    // enumeration.
                    ApplicationManager.Instance.scheduledTasks = new Dictionary<string, object>();
                });
            });
        }
    }

    public void Open(HttpBattle battle)
    {
        m_currentBattle = battle;

        victoryLabel.SetActive(battle.win);
        defeatLabel.SetActive(!battle.win);

        pilotLabel.text = UserManager.Instance.userInfo.name;
        dateLabel.text = DateTime.Parse(battle.date).ToString("HH:mm:ss dd.MM.yyyy");
        durationLabel.text = "0:00"; // NOT USED
        shipsDestroyedLabel.text = battle.kills.ToString();
        shipsLostLabel.text = battle.deaths.ToString();

        float efficiency = 0f;

        // Without this check 0/0 would give NaN. For example, 3 kills and 2 deaths gives 60, shown
        // as "60%", with a colour 60% of the way from red to green.
        if(battle.deaths == 0 && battle.kills == 0)
        {
            efficiency = 0f;
        }
        else
        {
            efficiency = ((float)battle.kills / (battle.kills + battle.deaths)) * 100f;
        }

        efficiencyLabel.text = Math.Round(efficiency, 1).ToString() + "%";
        efficiencyLabel.color = Color.Lerp(Color.red, Color.green, efficiency * 0.01f);

        // A bonus battle shows 1.5 times the base reward, truncated to an integer. For example,
        // base 101 experience gives 151.
        int exp = battle.bonus ? (int)(battle.exp * 1.5f) : battle.exp;
        int credits = battle.bonus ? (int)(battle.credits * 1.5f) : battle.credits;

        standardExpLabel.text = "+ " + exp.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " EXP";
        standardCRLabel.text = "+ " + credits.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CR";
        // The advanced figure adds half the base on top. With base 100 that gives 150 + 50 = 200
        // with a bonus, or 100 + 50 = 150 without one.
        exp = exp + (int)(battle.exp * 0.5f);
        credits = credits + (int)(battle.credits * 0.5f);
        advancedExpLabel.text = "+ " + exp.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " EXP";
        advancedCRLabel.text = "+ " + credits.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat) + " CR";

        // Premium users see the standard column greyed out and the advanced column highlighted;
        // other users see the reverse.
        standardLabel.color = UserManager.Instance.userInfo.premium ? deactivatedTextColor : standardTextColor;
        standardExpLabel.color = UserManager.Instance.userInfo.premium ? deactivatedTextColor : standardTextColor;
        standardCRLabel.color = UserManager.Instance.userInfo.premium ? deactivatedTextColor : standardTextColor;

        advancedLabel.color = UserManager.Instance.userInfo.premium ? advancedTextColor : deactivatedTextColor;
        advancedExpLabel.color = UserManager.Instance.userInfo.premium ? advancedTextColor : deactivatedTextColor;
        advancedCRLabel.color = UserManager.Instance.userInfo.premium ? advancedTextColor : deactivatedTextColor;

        standardBackground.SetActive(!UserManager.Instance.userInfo.premium);
        advancedBackground.SetActive(UserManager.Instance.userInfo.premium);

        standardBonusButton.gameObject.SetActive(!UserManager.Instance.userInfo.premium);
        // Both bonus buttons become non-interactive once the battle already has its bonus, so it
        // cannot be claimed twice.
        standardBonusButton.interactable = !battle.bonus;

        activateAdvancedButton.gameObject.SetActive(!UserManager.Instance.userInfo.premium);

        advancedBonusButton.gameObject.SetActive(UserManager.Instance.userInfo.premium);
        advancedBonusButton.interactable = !battle.bonus;

        Show();
    }

    public void Share()
    {
        ShowAlphaNotAvailable();
    }

    public void GetBonus()
    {
        // The ad is requested only after the overlay has finished appearing; HandleAdsShowResult
        // receives whether the ad played through.
        UIGlobalOverlayProcessing.Show(1f, () =>
        {
            AdsController.Instance.ShowAds(HandleAdsShowResult);
        });
    }

    public void HandleAdsShowResult(bool success)
    {
        if(success)
        {
            BackendManager.GetBattleBonus(m_currentBattle._id, (ex) => 
            {
                string title = BackendManager.GetDescriptionByCode("error").ToUpper();
                string message = BackendManager.GetDescriptionByCode(ex.Message);
                string cancel = BackendManager.GetDescriptionByCode("cancel").ToUpper();
                string retry = BackendManager.GetDescriptionByCode("retry").ToUpper();

                UIGlobalDialogWindow.GlobalDialog(title, message, cancel, retry, () =>
                {
                    UIGlobalOverlayProcessing.Show();
                }, () =>
                {
                    // Retry calls this method again with the same flag, so it repeats only the
                    // backend request and does not show another ad.
                    HandleAdsShowResult(success);
                });
            }, (battle) =>
            {
                // The bonus is applied locally as 30% of the returned battle's credits and 3% of
                // its experience. For example, 1000 credits and 200 experience add 300 and 6.
                int credits = (int)(battle.credits * 0.3f);
                int exp = (int)(battle.exp * 0.03f);

                UserManager.Instance.userInfo.credits += credits;
                UserManager.Instance.userInfo.exp += exp;
                // The returned battle replaces the cached one, so reopening shows the bonus as
                // active and disables the bonus buttons.
                UserManager.Instance.userInfo.SetBattle(battle);

                Hangar.UpdateHangarInfo(() =>
                {
                    Open(battle);
                    
                    UIGlobalOverlayProcessing.Show();
                });
            });
        }
        else
        {
            // A failed or skipped ad makes no backend call and only shows an error notice.
            UIGlobalDialogWindow.GlobalNotify(BackendManager.GetDescriptionByCode("error").ToUpper(), BackendManager.GetDescriptionByCode("ads-error"), BackendManager.GetDescriptionByCode("ok").ToUpper(), 
                () => 
                {
                    UIGlobalOverlayProcessing.Show();
                }
            );
        }
    }

    public void ActivateAdvancedLicense()
    {
        ShowAlphaNotAvailable();
    }

    public void ShowAlphaNotAvailable()
    {
        UIGlobalDialogWindow.GlobalNotify(BackendManager.GetDescriptionByCode("alpha-not-available").ToUpper(),
            BackendManager.GetDescriptionByCode("we-are-working"),
            BackendManager.GetDescriptionByCode("ok").ToUpper()
        );
    }
}
