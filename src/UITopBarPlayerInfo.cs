/*
 * Shows credits and crystallit in the top bar as whole numbers with Russian digit grouping, either
 * one at a time or both from a user info object.
 */
using System.Globalization;

using UnityEngine;
using UnityEngine.UI;

public class UITopBarPlayerInfo : MonoBehaviour
{
    public Text creditsLabel;
    public Text crystallitLabel;

    public void SetInfo(UserInfo userInfo)
    {
        SetCredits(userInfo.credits);
        SetCrystallit(userInfo.crystallit);
    }

    public void SetCredits(int credits)
    {
        creditsLabel.text = credits.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat);
    }
    public void SetCrystallit(int crystallit)
    {
        crystallitLabel.text = crystallit.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat);
    }
}
