/*
 * Base for the window's main buttons, whose colliders are switched off while authorization runs.
 */
using UnityEngine;

public abstract class SocialFriendsButtonsBaseController : MonoBehaviour
{
	public abstract void SetButtonsCollidersEnabled(bool value);
}
