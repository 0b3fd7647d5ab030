/*
 * A log line whose text is set by Init. After a delay (5 seconds unless SetDelay changes it) it
 * either plays the fade clip and is destroyed a second later, or takes the custom hide path.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIKillLogText : MonoBehaviour
{
    public Animator anim;
    public Text logText;

    private bool m_customHide;
    private float m_delay = 5;

    public void SetDelay(float delay, bool customHide)
    {
        m_delay = delay;
        m_customHide = customHide;
    }

    /// <summary>
    /// m_delay is read once when the wait starts, so SetDelay has to be called before Start runs.
    /// </summary>
    public IEnumerator Start()
    {
        yield return new WaitForSeconds(m_delay);
        if (m_customHide)
        {
            CustomHide(1);
        }
        else
        {
            anim.Play("fade");
            Destroy(gameObject, 1);
        }
    }

    /// <summary>
    /// Clears the animator's show flag and destroys the object after the given seconds.
    /// </summary>
    public virtual void CustomHide(float delay)
    {
        anim.SetBool("show", false);
        Destroy(gameObject, delay);
    }

    public virtual void CustomShow(float delay)
    {
        anim.SetBool("show", true);
        Destroy(gameObject, delay);
    }

    public void Init(string text)
    {
        logText.text = text;
    }
}
