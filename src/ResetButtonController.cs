/*
 * Links the reset button to its spinning icon: a broken board starts the spin, and a click stops
 * it and resets the board.
 */
using UnityEngine;

public class ResetButtonController : MonoBehaviour 
{
    [SerializeField] WBGameController gameController;
    [SerializeField] SpinImage spinImageScript;

    public void OnBoardBroken()
    {
        spinImageScript.Spin();
    }

    public void OnClick() 
    {
        spinImageScript.ResetState();
        gameController.ResetBoard();
    }
}
