// Stand-in for Unity's UI (UnityEngine.UI): the widgets' state and the button's click event; drawing is left out.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Selectable : Behaviour
	{
		public bool interactable = true;
	}

	public class Button : Selectable
	{
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public class ButtonClickedEvent
		{
			readonly List<Action> listeners = new List<Action>();

			public void AddListener(Action call) { listeners.Add(call); }

			public void Invoke()
			{
				foreach (Action call in listeners.ToArray())
				{
					try
					{
						call();
					}
					catch (Exception e)
					{
						Engine.LogException(e);
					}
				}
			}
		}
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
	}

	public class Text : Behaviour
	{
		public string text = "";
	}

	public class InputField : Behaviour
	{
		public string text = "";
	}

	public class Slider : Behaviour
	{
		public float value;
	}
}
