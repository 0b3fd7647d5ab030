/*
 * Detail window for one module in one slot. Init stores the slot, module and window type, enables
 * either sell or buy, and shows the module's backend description, a blank line and the module's
 * own text. The two button handlers send the stored values to the hangar UI manager and close this
 * window in its completion callback. The buy callback also closes the module list.
 */
using System.Text;
using UnityEngine.UI;

public class UIModuleWindow : UIWindowOld2
{
    public Text shipDescription;

    public UIButton sellButton;

    public UIButton buyButton;

    public HttpModule currentHttpModule { get; private set; }

    public int currentModuleSlotId { get; private set; }

    public UIModulesWindow.WindowType windowType { get; private set; }

    public void Init(int moduleSlotId, HttpModule moduelInfo, UIModulesWindow.WindowType wType, bool enableSellButton)
    {
        UnityEngine.Debug.LogFormat("{0} {1} - {2}: init window, module name - {3}", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, moduelInfo.name);
        currentModuleSlotId = moduleSlotId;
        currentHttpModule = moduelInfo;
        this.windowType = wType;
        // Exactly one of sell and buy is interactable, chosen by enableSellButton.
        sellButton.EnableButton(enableSellButton);
        buyButton.EnableButton(!enableSellButton);

        StringBuilder sBuilder = new StringBuilder();
        sBuilder.AppendLine(BackendManager.GetDescription(moduelInfo.descriptionId));
        sBuilder.AppendLine();
        sBuilder.AppendLine(moduelInfo.ToString());

        shipDescription.text = sBuilder.ToString();
    }

    public void OnBuyModuleButtonPressed()
    {
        // Buying targets the user's current ship set. Its callback also closes the modules list
        // window, while the sell callback closes only this one.
        HangarUIManager.Instance.BuyModule(currentModuleSlotId, currentHttpModule, windowType, UserManager.Instance.userInfo.currentShipSetId, () =>
        {
            Close();
            HangarUIManager.Instance.CloseModulesWindow();
        });
    }

    public void OnSellModuleButtonPressed()
    {
        HangarUIManager.Instance.SellModule(currentModuleSlotId, currentHttpModule, windowType, ()=>
        {
            Close();
        });
    }
}
