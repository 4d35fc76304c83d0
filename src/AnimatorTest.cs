using UnityEngine;


/// <summary>
/// AnimatorControllerとかの処理する機能
/// CrossFade,isName...
/// 動作確認用のサンプルプログラムです！
/// </summary>
public class AnimatorTest : MonoBehaviour
{
	[Button("function")]public int btnfunc;


	public string _name;	//再生したいアニメーションの名前を入力

	public void function()
	{
		var group = GetComponent<AnimatorGroup>();
		if (group)
		{
			group.CrossFade(_name, 0.25f);
		}
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
