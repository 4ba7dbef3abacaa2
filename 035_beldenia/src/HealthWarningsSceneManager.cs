/*
 * Shows the health-warning scene, then moves on. On Start it deletes expired temporary files using
 * the inspector pattern and directory option, records the active build index, and after TimeToWait
 * seconds loads the scene at the next build index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HealthWarningsSceneManager : MonoBehaviour
{
	int CurrentSceneIndex;

	[Header("Loading next scene")]
	[SerializeField] [Range(1, 10)]
	int TimeToWait = 5;

	[Header("Removing temporary files and directories")]
	[SerializeField]
	public TemporaryFilesManager.TemporaryFilePattern temporaryFilePattern;

	public TemporaryFilesManager.DirectoryRemoveOption directoryRemoveOption = TemporaryFilesManager.DirectoryRemoveOption.TopLevel;


	void Start()
	{
		TemporaryFilesManager.RemoveFiles(temporaryFilePattern, directoryRemoveOption);
		
		CurrentSceneIndex = SceneManager.GetActiveScene().buildIndex;
		StartCoroutine(LoadNextScene());
	}

	IEnumerator LoadNextScene()
	{
		// Waits in real time, so a timeScale of 0 does not delay the scene change.
		yield return new WaitForSecondsRealtime(TimeToWait);
		SceneManager.LoadScene(CurrentSceneIndex + 1);
	}
}
