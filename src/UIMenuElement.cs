/*
 * A menu entry whose button reports its menu state as number text to the controller's callback,
 * and whose layout size grows with openProgress.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class UIMenuElement : UIElement {
	public enum MenuType
	{
		horizontal,
		vertical
	}

	public MenuType menuType;
	public UIActionButton button;
	public float openProgress = 0.0f;
	public float offset = 0;
	public float scalleableOffset = 0;
	public UIMenuController.MenuState menuState;
	public RectTransform contentRectTransform;
	public UIElement notificationIcon;
	public float fixedHeight = 0.0f;
	
	/// <summary>
	/// Last applied openProgress. Awake copies it, so the layout is recomputed only after
	/// openProgress changes.
	/// </summary>
	private float m_openProgress = 0.0f;
	private LayoutElement m_layoutElement;
	private RectTransform m_buttonRectTransform;
	private Action<string> m_callback;
	
	public override void Awake() {
		base.Awake();

		m_layoutElement = GetComponent<LayoutElement>();
		m_buttonRectTransform = button.GetComponent<RectTransform>();
		
		m_openProgress = openProgress;
	}
	
	public virtual void Init(Action<string> callback) {
		
		
		// The state is sent as its integer text, which OnMenuStateChange parses back with
		// Enum.Parse.
		button.SetParams(((int)menuState).ToString());
		button.SetCallback(OnButton);
		
		
		m_callback = callback;
	}

    public virtual void OnButton(Hashtable buttonParams) {
		ShowNotification(false);
		m_callback(buttonParams["params"].ToString());
	}
	
	public void ShowNotification(bool show) {
		if (notificationIcon == null) {
			return;
		}
		
		if (show) {
			// Random delay of up to 0.5 seconds.
			notificationIcon.Show(UnityEngine.Random.Range(0.0f, 0.5f));
		} else {
			notificationIcon.Hide();
		}
	}

	/// <summary>
	/// Size along the menu's axis is button size + offset + (scalleableOffset + content size) ×
	/// openProgress. A 100 wide button, offset 10, scalleableOffset 20, content 200 and progress
	/// 0.5 give 220. Vertical menus use fixedHeight instead of the content height when it is
	/// non-zero.
	/// </summary>
	public void OpenProcess() {
		if (m_openProgress != openProgress) {
			m_openProgress = openProgress;
			float height = contentRectTransform.sizeDelta.y;
			
			if(fixedHeight != 0) {
				height = fixedHeight;
			}
			
			switch (menuType) {
				case MenuType.horizontal:
					float width = m_buttonRectTransform.sizeDelta.x + offset + (scalleableOffset + contentRectTransform.sizeDelta.x) * m_openProgress;
					m_layoutElement.preferredWidth = width;
					break;
				case MenuType.vertical:
					float preferredHeight = m_buttonRectTransform.sizeDelta.y + offset + (scalleableOffset + height) * m_openProgress;
					m_layoutElement.preferredHeight = preferredHeight;
				break;
			}
		}
	}
	
	public void Update() {
		OpenProcess();
	}
	
}
