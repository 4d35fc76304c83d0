/*
 * Fills the child Text and Image from the Text and Icon fields, then fires the Animator trigger
 * "OpenTrigger" once after Lifetime seconds; OnTap destroys the object at any time.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 一定時間後に閉じるアニメーションを再生する確認ダイアログ
/// </summary>
public class CheckDialog : MonoBehaviour
{
	private Animator _animator;
	private UnityEngine.UI.Text _text;
	private Image _image;

	// 表示するアイコン.
	public Sprite Icon;
	// 閉じるまでの時間(秒).
	public float Lifetime;
	private float _cnt;
	private bool isTriggered;
	// 表示する文字列.
	public string Text = string.Empty;
	private string TriggerString = "OpenTrigger";

	private void Start()
	{
		_animator = GetComponent<Animator>();
		_text = transform.FindChild("Text").GetComponent<UnityEngine.UI.Text>();
		_image = transform.FindChild("Image").GetComponent<Image>();
		isTriggered = false;
		_cnt = 0f;
		// Init needs the _text and _image found above, so it can only be called after Start.
		Init();
	}

	/// <summary>
	/// 文字列とアイコンを設定
	/// </summary>
	public void Init()
	{
		_text.text = Text;
		// A null Icon leaves the Image's existing sprite in place.
		if(Icon != null)
		{
			_image.sprite = Icon;
		}
	}

	private void Update()
	{
		if(!isTriggered)
		{
			_cnt += Time.deltaTime;
			if(_cnt > Lifetime)
			{
				_animator.SetTrigger(TriggerString);
				// The flag stops the count, so the trigger fires only once per instance.
				isTriggered = true;
			}
		}
	}

	/// <summary>
	/// タップされたら破棄する
	/// </summary>
	public void OnTap()
	{
		Destroy(this.gameObject);
	}
}
