/*
 * Shows a "disabled" sprite under this object at start and, on request, spawns an "enabled" sprite
 * over it after a delay, then animates it to its final place and size. Start instantiates the
 * disabled prefab from the inspector values. Activate schedules ActivateDelayed through Invoke,
 * which instantiates the enabled prefab at its original position and scale. It then attaches one
 * position tween and one scale tween, both using animationDuration.
 */
using UnityEngine;

public class ActivatableSprite : MonoBehaviour
{
	private GameObject spriteDisabledInstance; 
	[SerializeField]
	public GameObject spriteDisabled;
	[SerializeField]
	public Vector3 spriteDisabledScale;
	[SerializeField]
	public Vector3 spriteDisabledPosition;
	[SerializeField]
	public int spriteDisabledDepth;

	private GameObject spriteEnabledInstance; 
	[SerializeField]
	public GameObject spriteEnabled;
	[SerializeField]
	public Vector3 spriteEnabledScaleOriginal;
	[SerializeField]
	public Vector3 spriteEnabledScaleFinal;
	[SerializeField]
	public Vector3 spriteEnabledPositionOriginal;
	[SerializeField]
	public Vector3 spriteEnabledPositionFinal;
	[SerializeField]
	public int spriteEnabledDepth;
	[SerializeField]
	public float activateTimeoutDuration;
	[SerializeField]
	private float animationDuration;

	public void Activate()
	{
		// Invoke finds ActivateDelayed by its name string, so renaming that method stops
		// activation. Each call schedules its own delayed creation, and the field keeps only the
		// latest instance.
		Invoke("ActivateDelayed", activateTimeoutDuration);
	}

	protected void ActivateDelayed()
	{
		// Creation must come before animation because both tween helpers read
		// spriteEnabledInstance and its current transform.
		CreateSpriteEnabled();	
		AnimateSpriteEnabled();
	}

	protected void CreateSpriteDisabled()
	{
		spriteDisabledInstance = PrefabHelper.InstantiatePrefab(spriteDisabled, gameObject);
		spriteDisabledInstance.transform.localPosition = spriteDisabledPosition; 
		spriteDisabledInstance.transform.localScale = spriteDisabledScale; 	
		// The prefab must carry a UIWidget; its depth orders this sprite against the enabled one.
		spriteDisabledInstance.GetComponent<UIWidget>().depth = spriteDisabledDepth;	
	}

	protected void CreateSpriteEnabled()
	{
		spriteEnabledInstance = PrefabHelper.InstantiatePrefab(spriteEnabled, gameObject);
		spriteEnabledInstance.transform.localPosition = spriteEnabledPositionOriginal; 
		spriteEnabledInstance.transform.localScale = spriteEnabledScaleOriginal; 	
		spriteEnabledInstance.GetComponent<UIWidget>().depth = spriteEnabledDepth;	
	}

	protected void AnimateSpriteEnabled()
	{
		AnimateSpriteEnabledPosition();
		AnimateSpriteEnabledScale();
	}

	protected void AnimateSpriteEnabledPosition()
	{
		TweenPosition tween = spriteEnabledInstance.AddComponent<TweenPosition>();
		tween.duration = animationDuration;
		// The tween starts from the position CreateSpriteEnabled just set, which is
		// spriteEnabledPositionOriginal.
		tween.from = spriteEnabledInstance.transform.localPosition;
		tween.to = spriteEnabledPositionFinal;
	}

	protected void AnimateSpriteEnabledScale()
	{
		TweenScale tween = spriteEnabledInstance.AddComponent<TweenScale>();
		tween.duration = animationDuration;
		tween.from = spriteEnabledInstance.transform.localScale;
		tween.to = spriteEnabledScaleFinal;
	}

	protected void Start()
	{
		CreateSpriteDisabled();	
	}
}
