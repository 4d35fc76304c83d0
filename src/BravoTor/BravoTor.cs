/*
 * An overloaded TranslatePersona turns each personality-result enum into a Japanese display label,
 * with the category named in parentheses after the result. Every overload except the EndingPoint
 * one starts from an empty string and fills it from a switch, so a value without a case yields an
 * empty label. The EndingPoint overload instead joins a fixed prefix and the enum's own name.
 * Serial, in the BravoTor namespace, holds a single static string value.
 */
using static MainSystem;

namespace BravoTor
{
		public class Serial
		{
			/// <summary>
			/// Not readonly, so any code can read or replace this value at runtime.
			/// </summary>
			public static string Value = "_SERIAL_VALUE_PLACEHOLDER_";
		}
}


public static class Translate
{
    public static string TranslatePersona(Persona3Kan type)
    {
        // Stays empty unless a case below matches, so an unmatched or undefined value returns an
        // empty label instead of throwing.
        string str = string.Empty;
        switch (type)
        {
            case Persona3Kan.Emotion:
                str = "感情（３感）";
                break;
            case Persona3Kan.Sensation:
                str = "感覚（３感）";
                break;
            case Persona3Kan.Intuition:
                str = "直観（３感）";
                break;
        }
        return str;
    }

    public static string TranslatePersona(Persona2Kou type)
    {
        string str = string.Empty;
        switch (type)
        {
            case Persona2Kou.Extrovert:
                str = "外向（２向）";
                break;
            case Persona2Kou.Introvert:
                str = "内向（２向）";
                break;
        }
        return str;
    }

    public static string TranslatePersona(PersonaJung type)
    {
        string str = string.Empty;
        switch (type)
        {
            case PersonaJung.ExtroEmotion:
                str = "外向感情（ユング）";
                break;
            case PersonaJung.IntroEmotion:
                str = "内向感情（ユング）";
                break;
            case PersonaJung.ExtroSensation:
                str = "外向感覚（ユング）";
                break;
            case PersonaJung.IntroSensation:
                str = "内向感覚（ユング）";
                break;
            case PersonaJung.ExtroIntuition:
                str = "外向直観（ユング）";
                break;
            case PersonaJung.IntroIntuition:
                str = "内向直観（ユング）";
                break;
        }
        return str;
    }

    public static string TranslatePersona(Persona2Type type)
    {
        string str = string.Empty;
        switch (type)
        {
            case Persona2Type.Truth:
                str = "真相（２タイプ）";
                break;
            case Persona2Type.Romance:
                str = "恋愛（２タイプ）";
                break;
        }
        return str;
    }

    public static string TranslatePersona(PersonaAction type)
    {
        string str = string.Empty;
        switch (type)
        {
            case PersonaAction.Doubt:
                str = "うたがう（面会行動）";
                break;
            case PersonaAction.NoDoubt:
                str = "うたがわない（面会行動）";
                break;
            case PersonaAction.Provoking:
                str = "あおる（面会行動）";
                break;
            case PersonaAction.NoProvoking:
                str = "あおらない（面会行動）";
                break;
        }
        return str;
    }

    public static string TranslatePersona(EndingPoint type)
    {
        // Every value gets a label here: the prefix followed by type.ToString(), which is the
        // member name, or the number for an undefined value.
        return "エンディングポイント : " + type.ToString();
    }
}
