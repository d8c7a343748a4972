/*
 * On click, destroys the assigned dialog's game object, either at once or, when a hide animation
 * is set, after that animation's hide duration.
 */
using UnityEngine;
using System.Collections;

namespace NorneFen.UI
{
	[AddComponentMenu("NorneFen/UI/Close Dialog")]
	public class UICloseDialog : MonoBehaviour
	{
		public UIDialogBase dialog;
		public iTweenDebut hideDebut;
	
		void OnClick()
		{
			if (dialog == null)
				return;

			if (hideDebut == null)
				GameObject.Destroy(dialog.gameObject);
			else
				StartCoroutine(ProcessHide());
		}

		IEnumerator ProcessHide()
		{
			hideDebut.Hide();
			yield return new WaitForSeconds (hideDebut.hideDuration);
			GameObject.Destroy (dialog.gameObject);
		}
	}
}
