/*
 * Progress report for a running module scan, handed to the callback passed to
 * IModuleScanner.BeginScan. Setting Progress or State invokes the stateChanged delegate with this
 * instance. Additions to FoundModules, ErrorMessage and Cancel raise nothing. Cancel only sets
 * IsCancellationRequest, so the scanning code has to check that flag and then set State itself.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.ModuleScanner
{
    using System;
    using System.Collections.Generic;

    public class ScanningState
    {
        private readonly Action<ScanningState> stateChanged;
        private double progress;
        private EScanState state;

        public ScanningState(Action<ScanningState> stateChanged)
        {
            this.stateChanged = stateChanged;
            this.FoundModules = new List<ScanResult>();
        }

        public List<ScanResult> FoundModules
        {
            get;
        }

        public double Progress
        {
            get => this.progress;

            set
            {
                // There is no range check here, unlike CommunicatorRequestCallback, so any double
                // is stored and reported.
                this.progress = value;
                this.OnStateChanged();
            }
        }

        public string ErrorMessage
        {
            get;
            set;
        }

        public bool IsCancellationRequest
        {
            get;
            private set;
        }

        public EScanState State
        {
            get => this.state;
            set
            {
                this.state = value;
                this.OnStateChanged();
            }
        }

        private void OnStateChanged()
        {
            this.stateChanged?.Invoke(this);
        }

        public void Cancel()
        {
            this.IsCancellationRequest = true;
        }
    }
}
