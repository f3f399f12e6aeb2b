/*
 * Displays one kill notice: InitWithData writes the two names into n1 and n3 and plays transition
 * t0, and Show places the panel at y 300 each time it appears.
 */
using FairyGUI;
using System;

namespace Mono
{
	[ResBinding(assetBundle = "Main", resource = "KillTips")]
	public class KillTipsComponent : UIComponent
	{
		private GTextField _name1TextField;
		private GTextField _name2TextField;

		private Transition _transition;
		
		public override void Awake(GComponent view)
		{
			base.Awake(view);
			
			_name1TextField = mainView.GetChild("n1").asTextField;

			_name2TextField = mainView.GetChild("n3").asTextField;

			_transition = mainView.GetTransition("t0");

		}

		public override void Show()
		{
			base.Show();
			
			mainView.y = 300;
		}

		public void InitWithData(string name1, string name2, Action callback)
		{
			_name1TextField.text = name1;

			_name2TextField.text = name2;

			// The callback runs when t0 finishes; GameUIComponent uses it to release its notice
			// cooldown.
			_transition.Play(() =>
			{
				callback?.Invoke();
			});
		}
	}
}
