 /*
  * Counts whole seconds spent on the player's furthest unsolved level and writes the count to
  * PlayerPrefs each second, so it survives a restart. StartTimer runs only when the board's level
  * matches saved progress, and it continues from the saved count. Losing focus pauses the timer,
  * regaining focus restarts it through StartTimer, and disabling the component stops it. Reset
  * clears both the counter and the saved value.
  */
 using UnityEngine;
 
public class LevelTimer : MonoBehaviour
{
	private const string lastLevelTimePlayedKey = "lastLevelTimePlayedKey";
	/// <summary>
	/// Set by StartTimer even when it returns early. Pause leaves it set, so only Stop and Reset
	/// prevent Resume from calling StartTimer.
	/// </summary>
	private bool m_isRunning;

    public int duration { get; private set; }

	public void StartTimer() 
	{
		m_isRunning = true;
		
		int progressPack = Fenlera.Singleton<UserProperties>.Instance.playerProgress.GetCurrentPack();
		int progressLevel = Fenlera.Singleton<UserProperties>.Instance.playerProgress.GetCurrentLevelInPack();

        BoardController boardController = GetComponent<BoardController>();

        if (boardController.gameController != null)
        {
            int currentPack = boardController.gameController.CurrentPackId;
            int currentLevel = boardController.gameController.CurrentLevelId;

			Debug.Log(">>>>>>>> progressPack " + progressPack + " progressLevel " + progressLevel);
			Debug.Log(">>>>>>>> currentPack "+currentPack+ " currentLevel"+ currentLevel);

            if (currentPack != progressPack || currentLevel != progressLevel)
            {
                Debug.Log(">>>>>>>>>> NOT THE LAST LEVEL");
                return;
            }

            Debug.Log(">>>>>>>> START TIMER  !!! ");

            // Without a saved value the counter keeps its current in-memory value rather than
            // starting from zero.
            if (PlayerPrefs.HasKey(lastLevelTimePlayedKey))
            {
                duration = PlayerPrefs.GetInt(lastLevelTimePlayedKey);
				Debug.Log(">>>>>>>> WITH SAVED DURATION " + duration);
            }

            // Cancelling first keeps a resume from stacking a second repeating call. The first
            // second is counted once it has passed.
            CancelInvoke("Timer");
            InvokeRepeating("Timer", 1, 1);
        }
	}

	/// <summary>
	/// Saves on every tick, so at most the current partial second is lost.
	/// </summary>
	void Timer()
	{
		duration ++;
		Save();
	}

	void OnDisable()
	{
		Stop();
	}

	void OnApplicationFocus(bool hasFocus)
	{
        if (!hasFocus)
        {
            Pause();
        }
        else
        {
            Resume();
        }
	}

	public void Save()
	{
		PlayerPrefs.SetInt(lastLevelTimePlayedKey, duration);
	}

	public void Reset()
	{
		Debug.Log(">>>>>>>> RESET TO 0");
		Stop();
		duration = 0;
		PlayerPrefs.DeleteKey(lastLevelTimePlayedKey);
	}

	public void Stop()
	{
		m_isRunning = false;
		Debug.Log(">>>>>>>> STOP with duration " + duration);
		CancelInvoke("Timer");
	}

	public void Pause()
	{
		if (m_isRunning)
		{
			Debug.Log(">>>>>>>> PAUSE with duration " + duration);
			CancelInvoke("Timer");
		}
	}

	public void Resume()
	{
		if (m_isRunning)
		{
			Debug.Log(">>>>>>>> RESUMING with duration " + duration);
			StartTimer();
		}
	}

}
