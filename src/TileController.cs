/*
 * Drives one letter tile on the word board. It keeps the tile's grid position and found or
 * selected state, caches colors from a theme, and plays entry, select, fail, drop and
 * fly-to-answer animations using coroutines and DOTween. Pointer input goes to the board's
 * TrySelect unless the tile is already found. ApplyTheme has to run before the colors are
 * meaningful, because OnEnable and every color tween read the cached fields. Each color change
 * kills earlier Image tweens first, so only the newest one runs.
 */
using System.Collections;
using DG.Tweening;
using Fenlera;
using UnityEngine;
using UnityEngine.UI;

public class TileController : MonoBehaviour
{
	/// <summary>
	/// These durations are static, so changing one affects every tile.
	/// </summary>
	public static float animateToAnswerDuration = 0.38f;
    public static float animateInitDuration = 0.4f;
    public static float shakeEffectDuration = 0.5f;

    public BoardController board;

    private Image image;
    private Text text;

	/// <summary>
	/// Once found, a tile ignores pointer input in TrySelect.
	/// </summary>
	public bool found;
	public bool selected;

    public Sprite defaultSprite;
    public Sprite selectedSprite;

	public int row;
	public int column;

    public int origRow;
    public int origColumn;

	/// <summary>
	/// size is the vertical distance a tile drops per row, and origScale is the resting scale that
	/// the select wobble returns to.
	/// </summary>
	public float size;
	public float origScale;

	private int origFontSize;

	public string letter;

	private Color m_textColorDefault;
	private Color m_textColorSelected;
	private Color m_tileColorDefault;
	private Color m_tileColorSelected;
	private Color m_tileColorError;

	private ThemeModel m_themeModel;
	private TileAnimationIn m_animationIn;
	private AudioSource m_audioSource;

	private void Awake()
	{
		image = GetComponent<Image>();
		text = GetComponentInChildren<Text>();

		// The font size is cached so that OnEnable can restore it when the tile is reused.
		origFontSize = text.fontSize;

		m_animationIn = GetComponent<TileAnimationIn>();
		m_audioSource = GetComponent<AudioSource>();
	}

	public void ApplyTheme(ThemeModel themeModel)
	{
		// A null theme falls back to the campaign manager's default theme.
		m_themeModel = themeModel ?? Singleton<CampaignManager>.Instance.DefaultTheme();

		m_textColorDefault = m_themeModel.GetColorForType(ThemeModel.ColorType.TileForeground);
		m_textColorSelected = m_themeModel.GetColorForType(ThemeModel.ColorType.TileSelectedForeground);

		m_tileColorDefault = m_themeModel.GetColorForType(ThemeModel.ColorType.TileBackground);
		m_tileColorSelected = m_themeModel.GetColorForType(ThemeModel.ColorType.TileSelectedBackground);
		m_tileColorError = m_themeModel.GetColorForType(ThemeModel.ColorType.TileErrorBackground);

		DefaultAppearance();
	}

	void OnEnable()
	{
		// The tile starts at zero scale and stays invisible until something rescales it.
		transform.localScale = Vector3.zero;
		selected = false;
		text.fontSize = origFontSize;

		image.color = m_tileColorDefault;
	}

    public void SetSelected(bool selected, bool shake)
    {
		// A call with the current state returns early, so no animation replays.
		if (this.selected == selected) return;

        this.selected = selected;
        if (selected)
        {
			SelectedAppearance();
            AnimateSelect();
        }
		else
		{
			DefaultAppearance();
			// Both deselect paths flash the error color. shake adds a rotation wobble on top.
			if (shake)
			{
				AnimateFail();
			}
			else
			{
				AnimateDeselect();
			}
		}
    }

    void SelectedAppearance(float duration = 0.12f)
    {
        AnimateToSelected(duration);
		text.color = m_textColorSelected;
    }

    void DefaultAppearance(float duration = 0.12f)
    {
        text.fontSize = (int) (text.fontSize * 1.0f);
		AnimateToDefault(duration);
		text.color = m_textColorDefault;
    }

    public void AnimateInit(float delay)
    {
        // Without a TileAnimationIn component no entry animation runs, and the tile stays at the
        // zero scale set in OnEnable.
        if (m_animationIn != null)
        {
			m_animationIn.Init(m_tileColorDefault, origScale);
			m_animationIn.Play(delay);
        }
    }

    public void AnimateDrop(int amount)
    {
		// row changes immediately, before the drop animation finishes.
		row += amount;
		StartCoroutine(AnimateDropByAmount(amount));
    }

	IEnumerator AnimateDropByAmount(int amount)
	{
		const float duration = 0.2f;

		// A positive amount moves the tile down. For example, y 50, size 100 and amount 2 give a
		// target of -150.
		float animateToY = transform.localPosition.y - (size * amount);
		AnimationCurve animationCurve = AnimationCurve.EaseInOut(0, transform.localPosition.y, duration, animateToY);

		float time = 0;
		while (time < duration)
		{
			time += Time.deltaTime;
			float pos = animationCurve.Evaluate(time);
			// z is forced to 0 on every frame.
			transform.localPosition = new Vector3(transform.localPosition.x, pos, 0);

			yield return null;
		}
	}

	public void AnimateSelect()
	{
		// The coroutine is started by name so that AnimateToAnswerTile can stop it with the string
		// overload.
		StartCoroutine("AnimateSelectEffect");
	}

	IEnumerator AnimateSelectEffect()
	{
		float time = 0;

		const float period = 0.2f; 		// period of the shake
		const float strength = 0.05f; 	// amount of scaling
		const float duration = 0.4f; 		// duration 

		while (time < duration)
		{
			time += Time.deltaTime;

			// At t = 0.05 the phase is a quarter period, so periodLerp is -1 and strengthLerp is
			// 0.875, giving a scale of origScale - 0.04375. The wobble runs two cycles and damps
			// to zero.
			float periodLerp = -Mathf.Sin(((time / period) * Mathf.PI) * 2f);
			float strengthLerp = 1f - (time / duration);

			float scale = origScale + ((periodLerp * strength) * strengthLerp);

			transform.localScale = new Vector3(scale, scale, scale);

			yield return null;
		}

		// This snaps back to the exact resting scale, because the last frame can leave a small
		// offset.
		transform.localScale = new Vector3(origScale, origScale, origScale);
	}

	void AnimateDeselect()
	{
		AnimateFailEffectFlash();
	}

	public void AnimateFail()
	{
		StartCoroutine(AnimateFailEffectShake());

		AnimateFailEffectFlash();
	}

	IEnumerator AnimateFailEffectShake()
	{
		float time = 0;

		float period = 0.125f; 	// period of the shake
		float strength = 2.5f; 	// amount of rotation
		float duration = shakeEffectDuration; 	// duration 

		while (time < duration)
		{
			time += Time.deltaTime;

			// With the default 0.5 s there are four cycles. At t = 0.03125 the angle is -2.5 *
			// 0.9375, about -2.34 degrees.
			float periodLerp = -Mathf.Sin(((time / period) * Mathf.PI) * 2f);
			float strengthLerp = 1f - (time / duration);

			float angle = periodLerp * strength * strengthLerp;
			// Setting eulerAngles also zeroes any x and y rotation.
			transform.eulerAngles = new Vector3(0, 0, angle);

			yield return null;
		}

		transform.eulerAngles = new Vector3(0, 0, 0);
	}

	void AnimateFailEffectFlash()
	{
		// Flash error color and fade back
		image.DOKill();
		// The color jumps to the error color and then fades back to the default over 0.3 s. The
		// kill above stops a running color tween from overriding this.
		image.color = m_tileColorError;
		image.DOColor(m_tileColorDefault, 0.3f);
	}

	public void AnimateToAnswerTile(float delay, Transform answerTileTransform, float totalDelay = 0)
    {
		// This stops the select wobble so that it doesn't fight the scale tween.
		StopCoroutine("AnimateSelectEffect");

		Sequence scaleSequence = DOTween.Sequence();
		scaleSequence.AppendInterval(delay);
		// The scale and move sequences share the same delay, so they start together. Scale targets
		// half of the answer tile's x scale on all axes.
		scaleSequence.Append(transform.DOScale(answerTileTransform.localScale.x * 0.5f, animateToAnswerDuration));
		scaleSequence.Play();

		Sequence moveSequence = DOTween.Sequence();
		moveSequence.AppendInterval(delay);
		moveSequence.Append(transform.DOMove(answerTileTransform.position, animateToAnswerDuration).SetEase(Ease.OutSine));
		// Colors return to the default once the tile arrives.
		moveSequence.AppendCallback(() => {
			DefaultAppearance();
		});
		moveSequence.Play();
    }

	void AnimateToDefault(float duration = 0)
	{
		image.DOKill();
		image.DOColor(m_tileColorDefault, duration);
	}

	void AnimateToSelected(float duration = 0)
	{
		image.DOKill();
		image.DOColor(m_tileColorSelected, duration);
	}

	public void OnPointerEnter()
    {
        TrySelect();
    }

    public void OnPointerDown()
    {
        TrySelect();
    }

	private void TrySelect()
	{
		if (found)
		{
			return;
		}
		board.TrySelect(this);
	}

	public void PlayAudio(AudioClip clip)
	{
		// Each tile has one AudioSource, so a new clip replaces any clip that is still playing.
		m_audioSource.clip = clip;
		m_audioSource.Play();
	}
}
