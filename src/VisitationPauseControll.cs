/*
 * The visit's pause menu, opened from the corner button. Pause stops the scene through
 * PauseManager and shows the menu (Menu, with the buttons Resume and Exit); Resume closes it and
 * lets the scene go on; Exit closes it and leaves the visit through VisitController.ExitFromMenu,
 * marking a gallery replay as ended early.
 */
using UnityEngine;
using UnityEngine.UI;

public class VisitationPauseControll : Singleton<VisitationPauseControll>
{
	private GameObject _Menu;

	void Awake()
	{
		_Menu = GetDeepChildObject("Menu");
		GetDeepChildComponent<Button>("Menu/Resume").onClick.AddListener(Resume);
		GetDeepChildComponent<Button>("Menu/Exit").onClick.AddListener(Exit);
		_Menu.SetActive(false);
	}

	public void Pause()
	{
		PauseManager.Pause();
		_Menu.SetActive(true);
	}

	private void Resume()
	{
		_Menu.SetActive(false);
		PauseManager.Resume();
	}

	private void Exit()
	{
		Resume();
		if (UIMan.IsGalleryVisit)
			UIMan.IsForceEndGalleryVisit = true;
		VisitController.Ins.ExitFromMenu();
	}
}
