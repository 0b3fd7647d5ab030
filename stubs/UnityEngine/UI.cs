// Stand-in for the Unity engine's UI: RectTransform, Canvas, CanvasGroup and UnityEngine.UI's
// graphics and controls. A plain stand-in written from the game's calls, not Unity itself: nothing
// is drawn; each holds the state the game sets and reads, and controls run their listeners.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
	}

	public sealed class Canvas : Behaviour
	{
		/// Layout is not computed here, so there is nothing to bring up to date.
		public static void ForceUpdateCanvases() { }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;

		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
		public bool fillClockwise = true;
	}

	[RequireComponent(typeof(RectTransform))]
	public class Selectable : MonoBehaviour
	{
		public bool interactable = true;
	}

	/// A click on an interactable button runs its onClick listeners.
	public class Button : Selectable, IPointerClickHandler
	{
		public readonly UnityEvent onClick = new UnityEvent();

		public void OnPointerClick(PointerEventData eventData)
		{
			if (interactable && isActiveAndEnabled) {
				onClick.Invoke();
			}
		}
	}

	/// Setting a new value runs the onValueChanged listeners.
	public class Toggle : Selectable
	{
		public readonly UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
		bool m_isOn;

		public bool isOn
		{
			get { return m_isOn; }
			set
			{
				if (m_isOn != value) {
					m_isOn = value;
					onValueChanged.Invoke(value);
				}
			}
		}
	}

	public class Slider : Selectable
	{
		public readonly UnityEvent<float> onValueChanged = new UnityEvent<float>();
		public float minValue;
		public float maxValue = 1f;
		float m_value;

		public float value
		{
			get { return m_value; }
			set
			{
				value = Mathf.Clamp(value, minValue, maxValue);
				if (m_value != value) {
					m_value = value;
					onValueChanged.Invoke(value);
				}
			}
		}
	}

	public class Dropdown : Selectable
	{
		public readonly UnityEvent<int> onValueChanged = new UnityEvent<int>();
		int m_value;

		public int value
		{
			get { return m_value; }
			set
			{
				if (m_value != value) {
					m_value = value;
					onValueChanged.Invoke(value);
				}
			}
		}
	}

	public class LayoutElement : MonoBehaviour
	{
		public float preferredWidth = -1f;
		public float preferredHeight = -1f;
	}
}
