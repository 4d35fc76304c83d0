/*
 * State names of the eye-fade effect's animator (Prefabs/Effects/EyeFade). VisitController plays
 * Base_Layer_Open or Base_Layer_Close and then waits for IsEndAnimation("Wait_Open") or
 * ("Wait_Close"), so each names the state that the opening or closing ends in, as a full path.
 */
public static class AnimState_EyeFade
{
	public const string Base_Layer_Open = "Base Layer.Wait_Open";
	public const string Base_Layer_Close = "Base Layer.Wait_Close";
}
