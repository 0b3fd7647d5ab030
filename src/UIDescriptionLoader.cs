/*
 * Fills a Text with the backend description for descriptionCode when the component starts,
 * upper-cased if upperText is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDescriptionLoader : MonoBehaviour
{
    public string descriptionCode;
    public string description { get; protected set; }

    public Text currentText;
    public bool upperText = false;

    public void Start()
    {
        Init();
    }

    public virtual void Init()
    {
        // Falls back to a Text on the same GameObject when none is assigned.
        if (currentText == null)
        {
            currentText = gameObject.GetComponent<Text>();
        }

        description = BackendManager.GetDescriptionByCode(descriptionCode);
        currentText.text = upperText ? description.ToUpper() : description;
    }
}
