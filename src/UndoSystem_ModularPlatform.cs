/*
 * Saves and restores the current target index and in-use flag of the ModularPlatform found under
 * this object's root, along with what the base UndoSystem records.
 */
using UnityEngine;

public class UndoSystem_ModularPlatform : UndoSystem
{
    private bool _beingUsed;
    private int _currentTarget;
    private ModularPlatform modularPlatformScript;

    void Start()
    {
        // The platform is looked up in Start, so SaveUndo and Undo need Start to have run first.
        modularPlatformScript = transform.root.GetComponentInChildren<ModularPlatform>();
    }

    public override void SaveUndo()
    {
        base.SaveUndo();
        _currentTarget = modularPlatformScript.currentTarget;
        _beingUsed = modularPlatformScript.isBeingUsed;
    }

    public override void Undo()
    {
        base.Undo();
        modularPlatformScript.isBeingUsed = _beingUsed;
        modularPlatformScript.currentTarget = _currentTarget;
    }
}
