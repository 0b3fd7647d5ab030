/*
 * Shows the player's name, rank, experience progress and both currencies. When character data
 * arrives, the values count up from zero. The hangar character event stores target values in
 * fields. A single coroutine then eases every label from zero to those targets along
 * animationCurve. A new event stops the running animation before starting another, so only one
 * coroutine writes to the labels. Numbers use Russian group formatting with no decimals.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Globalization;

public class UICharacterPanel : MonoBehaviour
{
    public Text nameLabel;
    public Image expRadialLabel;
    public Text rankLabel;
    public UIDynamicDescriptionLoader crLabel;
    public UIDynamicDescriptionLoader cryLabel;
    public UIDynamicDescriptionLoader expLabel;

    /// <summary>
    /// Length of the count-up in seconds, passed to Animate as its duration.
    /// </summary>
    public float animationSpeed;
    public AnimationCurve animationCurve;

    private Coroutine m_currentAnimation;

    private int m_rank;
    private int m_curExp;
    private int m_maxExp;
    private int m_cr;
    private int m_cry;

    public void Awake()
    {
        Hangar.onCharacterDataEvent += OnCharacterInfoChange;

        crLabel.Init();
        cryLabel.Init();
        expLabel.Init();
    }

    public void OnDestroy()
    {
        Hangar.onCharacterDataEvent -= OnCharacterInfoChange;
    }

    public void OnCharacterInfoChange(HttpCharacter character)
    {
        nameLabel.text = character.name;

        // Rank comes from the experience held in UserManager, not from the character passed to
        // this handler.
        HttpRank currentRank = BackendManager.GetRank(UserManager.Instance.userInfo.exp);
        HttpRank nextRank = BackendManager.GetNextRank(currentRank);

        // The rank name must be a whole number; int.Parse throws otherwise.
        m_rank = int.Parse(currentRank.name);
        // Experience is measured inside the current rank. For example, rank threshold 1000, next
        // threshold 2500 and total 1600 gives 600 of 1500, and the radial fills to 0.4.
        m_curExp = UserManager.Instance.userInfo.exp - currentRank.exp;
        m_maxExp = nextRank.exp - currentRank.exp;
        m_cr = (int)character.credits;
        m_cry = (int)character.crystallit;

        if(m_currentAnimation != null)
        {
            StopCoroutine(m_currentAnimation);
        }

        m_currentAnimation = StartCoroutine(Animate(animationSpeed));
    }

    private IEnumerator Animate(float time)
    {
        float startTime = Time.time;

        while(Time.time < startTime + time)
        {
            // Linear progress from 0 to 1. For example, with time 2 and 0.5 s elapsed it is 1 -
            // 1.5/2 = 0.25, which is then shaped by the curve.
            float progress = 1f - (startTime + time - Time.time) / time;

            UpdateAnimation(animationCurve.Evaluate(progress));

            yield return new WaitForEndOfFrame();
        }

        // The final call lands every label on its exact end value, even when the loop exits
        // between frames or time is zero and the loop never runs.
        UpdateAnimation(animationCurve.Evaluate(1f));
    }

    private void UpdateAnimation(float progress)
    {
        // Lerp yields floats, and the "N0" format rounds them to whole numbers with Russian digit
        // grouping.
        rankLabel.text = Mathf.Lerp(0f, m_rank, progress).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat);
        string curExpText = Mathf.Lerp(0f, m_curExp, progress).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat);
        // The maximum is shown at once; only the current value counts up.
        string maxExpText = m_maxExp.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat);
        expLabel.SetValue(string.Format("{0} / {1}", curExpText, maxExpText));
        expRadialLabel.fillAmount = Mathf.Lerp(0f, (float)m_curExp / m_maxExp, progress);
        string crText = Mathf.Lerp(0f, m_cr, progress).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat);
        crLabel.SetValue(crText);
        string cryText = Mathf.Lerp(0f, m_cry, progress).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat);
        cryLabel.SetValue(cryText);
    }

    public void BuyCRAndCRY()
    {
        UIGlobalDialogWindow.GlobalNotify(BackendManager.GetDescriptionByCode("alpha-not-available").ToUpper(),
            BackendManager.GetDescriptionByCode("we-are-working"),
            BackendManager.GetDescriptionByCode("ok").ToUpper()
        );
    }
}
