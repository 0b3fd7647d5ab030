using UnityEngine;

/// <summary>
/// The menu hangar's battles log: a button for each of the player's battles that opens its result.
/// </summary>
public class UILogMenu : UIModulesMenu
{
	public void UpdateInfo()
	{
		RemoveButtons();
		GameObject buttonTemplate = ResourceManager.Instance.LoadGameObject("ui/action-button", "ui/action-button");
		HttpBattle[] battles = UserManager.Instance.userInfo.battles;

		m_buttons = new UIModuleActionButton[battles.Length];
		for (int i = 0; i < battles.Length; i++) {
			string status = BackendManager.GetDescriptionByCode(battles[i].win ? "victory" : "defeat").ToUpper();
			m_buttons[i] = CreateButton(transform, buttonTemplate, status, battles[i].date, battles[i]._id, null);
			m_buttons[i].SetCallback(UIMainMenuController.Instance.OnBattleInfoButton);
		}
	}
}
