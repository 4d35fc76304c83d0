/*
 * Fills three scrollable policy panels, UserPolicy, Tokutei and Rights, at Awake. setupPolicyText
 * loads one string list per panel, then setPolicyText puts each list's first entry into that
 * panel's Text and moves its Scrollbar to the top. Loading has to come first because the lists are
 * null until then.
 */
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine;

public class UITitleOptionPolicy : InitSingleton<UITitleOptionPolicy>
{
    // 規約一覧
    private List<string> _userPolicy;
    private List<string> _tokutei;
    private List<string> _rights;

	void Awake ()
    {
        setupPolicyText();
        setPolicyText("UserPolicy", _userPolicy);
        setPolicyText("Tokutei", _tokutei);
        setPolicyText("Rights", _rights);
    }
    protected override void Start()
    {
    }
    private void setupPolicyText()
    {
        string path = "Data/40Policy/Policy_";

        string pathUserPolicy = path + "UserPolicy";
        // The Tokutei panel reads the TokuteiAndroid data.
        string pathTokutei = path + "TokuteiAndroid";
        string pathRights = path + "Rights";

        // Selector passed to CreateDataListFromDat; it keeps only values[0] of each list it
        // receives.
        Func<List<string>, string> firstValue = (values) =>
        {
            return values[0];
        };
        _userPolicy = CreateDataListFromDat(pathUserPolicy, firstValue);
        _tokutei = CreateDataListFromDat(pathTokutei, firstValue);
        _rights = CreateDataListFromDat(pathRights, firstValue);
    }
    //! 指定したパスにあるText情報を書き換える
    private void setPolicyText(string path, List<string> Content)
    {
        var textArea = GetDeepChildComponent<Text>(path + "/TextContent/Text");
        if (textArea == null)
        {
            return;
        }
        // Only Content[0] is shown, so each list needs at least one entry.
        textArea.text = TextReplace.ReplaceStr("/n" + Content[0] + "/n");

        Scrollbar scrollbar = GetDeepChildComponent<Scrollbar>(path + "/TextContent/Scrollbar");
        if (scrollbar == null)
        {
            return;
        }
        //! スクロールバーを上に初期化
        scrollbar.value = 1;
        scrollbar.value = 0.99999f;
    }
}
