/*
 * Runs the board's hardware-initialize sequence once per controller attachment. The constructor
 * subscribes to state changes and Dispose unsubscribes. While the controller is attached and setup
 * hasn't succeeded, setup runs when the state control reports measured valid output, or, if the
 * sender isn't a state control, when the controller is a standard active one. An inactive
 * controller clears the flag, so the next attachment runs setup again.
 */
using System.Linq;

using AnalogDevices.Csa.Evaluation.Boards;
using AnalogDevices.Csa.Evaluation.Chips;
using AnalogDevices.Csa.Evaluation.Devices.Sequences;
using AnalogDevices.Csa.Hardware.Enumerations;
using AnalogDevices.Csa.Hardware.Interfaces;
using System;

namespace Board.ADMV1014
{
    /// <summary>
    /// Overriding class of the ControllerBoardBase class for the ADMV1014 board.
    /// </summary>
    public class ADMV1014Board : ControllerBoardBase
    {
        /// <summary>
        /// Set by ExecuteSetupSequence; once true, further state changes skip setup until the
        /// controller goes inactive.
        /// </summary>
        private bool wasInitialized;
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="chipFactory">The chip factory that defines hardware interfaces.</param>
        public ADMV1014Board(IChipFactory chipFactory)
            : base(chipFactory)
            
        {
           StateControl.StateChanged += OnHardwareStateChanged;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                StateControl.StateChanged -= OnHardwareStateChanged;
            }

            base.Dispose(disposing);
        }
        private void OnHardwareStateChanged(object sender, EventArgs e)
        {
            if (Controller.AttachmentState == ControllerAttachmentState.IsControllerAttached)
            {
                if (wasInitialized) return;

                var stateControl = sender as IHardwareStateControl;
                if (stateControl != null && stateControl.CurrentState == HardwareState.IsOutputValidMeasured)
                {
                    ExecuteSetupSequence();
                }
                else if (stateControl == null && Controller.AttachmentCategory == ControllerAttachmentCategory.IsStandardActiveController)
                {
                    // Alternative method if H/W doesn't support IHardwareStateControl
                    ExecuteSetupSequence();
                }
            }
            if (Controller.AttachmentState == ControllerAttachmentState.IsControllerInactive)
            {
                wasInitialized = false;
            }
        }

        private void ExecuteSetupSequence()
        {
            var hwInitSequence = Sequences.FirstOrDefault(seq => seq.SequenceId == DeviceSequenceId.InitializeHardware);
            if (hwInitSequence != null)
            {
                // Context is assigned before Execute, so the sequence has this board as its
                // context when it runs.
                hwInitSequence.Context = this;
                hwInitSequence.Command.Execute(null);
            }
            // With no InitializeHardware sequence the board counts as initialized; a sequence that
            // threw leaves the flag false, so the next state change retries.
            wasInitialized = hwInitSequence == null || !hwInitSequence.HasException;
        }
    }
}
