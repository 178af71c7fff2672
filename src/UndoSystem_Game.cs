/*
 * Copies the score, win flag and death flag from the sibling PointSystem on save and writes them
 * back on undo, then cancels any pending loss before refreshing the UI and zone.
 */
using UnityEngine;

public class UndoSystem_Game : UndoSystem
{
    private bool won;
    private bool dead;
    private int data;
    private int budget;

    public override void SaveUndo()
    {
        data = GetComponent<PointSystem>().score;
        won = GetComponent<PointSystem>().won;
        dead = GetComponent<PointSystem>().baroDied;
    }

    public override void Undo()
    {
        GetComponent<PointSystem>().score = data;
        GetComponent<PointSystem>().won = won;
        // Stops the coroutine named Died and any pending Lose invoke, so a death that was underway
        // does not finish after the undo.
        GetComponent<PointSystem>().StopCoroutine("Died");
        GetComponent<PointSystem>().CancelInvoke("Lose");
        GetComponent<PointSystem>().ShowGameUI();
        GetComponent<PointSystem>().baroDied = dead;
        GetComponent<PointSystem>().RefreshZone();
        
    }
}
