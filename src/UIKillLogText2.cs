/*
 * A three-part log entry: first player, action and an optional second player, each with its own
 * colour. Init calls Show with 1 over 0.2 s. After that it waits m_delay seconds, calls Show with
 * 0 over 2 s, and then destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIKillLogText2 : UIObject
{
    public Text playerText1;
    public Text actionText;
    public Text playerText2;

    private float m_delay = 5;

    /// <summary>
    /// Only the delay is kept. It is read when the first Show completes, so it must be set before
    /// then.
    /// </summary>
    public void SetDelay(float delay, bool customHide)
    {
        m_delay = delay;
    }

    public void Init(string player1, Color color1, string action, string player2, Color color2)
    {
        playerText1.text = player1;
        playerText1.color = color1;
        actionText.text = action;
        // An empty second player hides that field, as join entries do.
        if (string.IsNullOrEmpty(player2))
        {
            playerText2.gameObject.SetActive(false);
        }
        else
        {
            playerText2.text = player2;
            playerText2.color = color2;
            playerText2.gameObject.SetActive(true);
        }

        Show(1, 0.2f, () =>
        {
            Corousync.Wait(m_delay, () =>
            {
                Show(0, 2f, () =>
                {
                    Destroy(this.gameObject);
                });
            });
        });
    }
}
