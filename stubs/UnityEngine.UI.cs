// Stand-in for Unity UI (UnityEngine.UI), which can't be had here: the widgets hold their values and nothing
// is drawn; the host presses a Button by invoking its onClick.
using System;

namespace UnityEngine.UI {

	public class Text : Behaviour {
		public string text = "";
		public int fontSize = 14;
		public Color color = new Color(0, 0, 0, 1);
	}

	public class Image : Behaviour {
		public Color color = new Color(1, 1, 1, 1);
	}

	public class Button : Behaviour {
		public bool interactable = true;
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		// A copy does not keep the listeners.
		internal override Component Copy() {
			Button copy = (Button)base.Copy();
			copy.onClick = new ButtonClickedEvent();
			return copy;
		}

		public class ButtonClickedEvent {
			private Action listeners;

			public void AddListener(Action call) {
				listeners += call;
			}

			public void Invoke() {
				listeners?.Invoke();
			}
		}
	}
}
