/*
 * Marks a behaviour that PauseManager.Pause leaves running: the pause manager itself, SoundMan and
 * its players, which pause their sound their own way.
 */
public interface INonPause
{
}
