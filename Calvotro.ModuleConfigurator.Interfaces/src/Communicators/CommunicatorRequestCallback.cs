/*
 * Tracks the progress and outcome of one asynchronous request returned by ICommunicator.BeginRead
 * or BeginWrite. The constructor starts a stopwatch, sets the state to InProcess and sets progress
 * to zero. Setting State to either completion value stops the stopwatch, so RequestRuntime then
 * stays at the total duration. Each finished block of registers is assigned to
 * CurrentFinishedRegistersOperationsInfo, which also appends it to FinishedRegistersInfos as a
 * running history. The setters of State, PercentageProgress and the current block raise
 * PropertyChanged with null event data, so observers must re-read the properties they need.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Calvotro.ModuleConfigurator.Interfaces.Configurations;

namespace Calvotro.ModuleConfigurator.Interfaces.Communicators
{
    public class CommunicatorRequestCallback
    {
        private int percentageProgress;
        
        private readonly Stopwatch stopwatch = new Stopwatch();
        private RegistersOperationInfo registersStateInfo;
        private ECommunicatorRequestState state;

        public CommunicatorRequestCallback(ECommunicatorRequestType requestType)
        {
            this.RequestType = requestType;
            // This goes through the setter, but no handler can be attached yet, so no event fires.
            this.PercentageProgress = 0;
            this.state = ECommunicatorRequestState.InProcess;
            this.FinishedRegistersInfos = new List<RegistersOperationInfo>();
            this.stopwatch.Start();
        }

        /// <summary>
        /// Setting this raises no event, so whoever performs the request has to read it.
        /// </summary>
        public bool IsCancellationRequest
        {
            get;
            set;
        }

        public ECommunicatorRequestType RequestType
        {
            get;
        }

        public TimeSpan RequestRuntime
        {
            get
            {
                return this.stopwatch.Elapsed;
            }
        }

        public ECommunicatorRequestState State
        {
            get
            {
                return this.state;
            }

            set
            {
                this.state = value;

                // Only the two completion states stop the timer; InProcess and Canceled leave it
                // running.
                if (this.state == ECommunicatorRequestState.CompletedWithSuccess
                    || this.state == ECommunicatorRequestState.CompleteWithError)
                {
                    this.stopwatch.Stop();
                }

                this.OnPropertyChanged();
            }
        }

        public string ErrorMessage
        {
            get;
            set;
        }

        public List<RegistersOperationInfo> FinishedRegistersInfos
        {
            get;
        }

        public RegistersOperationInfo CurrentFinishedRegistersOperationsInfo
        {
            get
            {
                return this.registersStateInfo;
            }

            set
            {
                this.registersStateInfo = value;
                // Every assignment appends, including null or an object already in the list, so
                // the list can hold duplicates.
                this.FinishedRegistersInfos.Add(this.registersStateInfo);
                this.OnPropertyChanged();
            }
        }

        public int PercentageProgress 
        { 
            get 
            {
                return this.percentageProgress; 
            }

            set 
            {
                // Clamps the value to 0..100, so 150 is stored as 100 and -5 as 0. The event fires
                // even when the stored value does not change.
                if(value > 100)
                {
                    this.percentageProgress = 100;
                }
                else if(value < 0)
                {
                    this.percentageProgress = 0;
                }
                else
                {
                    this.percentageProgress = value;
                }

                this.OnPropertyChanged();
            } 
        }
        
        public event EventHandler PropertyChanged;

        private void OnPropertyChanged()
        {
            this.PropertyChanged?.Invoke(this, null);
        }
    }
}
