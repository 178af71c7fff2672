/*
 * Adds the Baro's energy to the base undo snapshot, restores it, then revives the Baro.
 */
using UnityEngine;


public class UndoSystem_Baro : UndoSystem
{
    float fuel;

    public override void SaveUndo()
    {
        base.SaveUndo();
        fuel = GetComponent<Baro>().energy;
    }

    public override void Undo()
    {
        base.Undo();
        GetComponent<Baro>().energy = fuel;
        GetComponent<Baro>().BaroRevive();
    }
}
