/*
 * A Toggle that is drawn Pressed every frame while on, and set back to Normal only on the frame it
 * turns off.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PressedToggle : Toggle {

    private Boolean _oldisOn;

    protected override void Start() {
        base.Start();
        _oldisOn = isOn;
    }

    private void Update() {
        DoState();
        _oldisOn = isOn;
    }

    private void DoState() {
        if( isOn ) {
            DoStateTransition( SelectionState.Pressed, false );
        } else {
            // When the toggle is off and unchanged, the visual state is left to the base
            // Selectable.
            if( _oldisOn == isOn ) { return; }
            DoStateTransition( SelectionState.Normal, false );
        }
    }
}
