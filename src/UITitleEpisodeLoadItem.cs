/*
 * Builds a title-screen episode label from two localized strings placed around the episode number,
 * which is written as a full-width digit.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITitleEpisodeLoadItem : UIMonoBehaviour {
    public void Setup(UIDef.Chara chara, int episodeNo) {
        var text = this.GetDeepChildComponent<Text>("Text");
        var episodeNoStr = TwoDoubleByteCharacter(episodeNo);
        var header = localization.GetInstance().getKey("ctc_cs_UiTitleEpisodeLoadItem_header");
        var end = localization.GetInstance().getKey("ctc_cs_UiTitleEpisodeLoadItem_end");
        text.text = header + episodeNoStr + end;
    }

    /// <summary>
    /// Only 0 to 9 map to a full-width digit; any other number, such as 10 or -1, returns an empty
    /// string, so the label shows only the header and end.
    /// </summary>
    string TwoDoubleByteCharacter(int no) {
        switch (no) {
            case 0: return "０";
            case 1: return "１";
            case 2: return "２";
            case 3: return "３";
            case 4: return "４";
            case 5: return "５";
            case 6: return "６";
            case 7: return "７";
            case 8: return "８";
            case 9: return "９";
        }
        return string.Empty;
    }
}
