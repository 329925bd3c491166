/*
 * Edits four single-byte parameters as eight-segment indicators, where bit n of a parameter's byte
 * maps to segment n. SetParameters binds the four IndicatorNumber objects to the parameters tagged
 * number_1 to number_4, and it must run before Refresh or ConnectionChanged, which update all
 * four. An update pushes the parameter value into the segment brushes and states on the UI
 * dispatcher. A segment changed from the view runs its item's callback, which rebuilds the byte
 * and writes it back to the parameter. A per-number flag stops the class's own segment writes from
 * feeding back into the parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using Calvotro.ModuleConfigurator.Common.MVVM;
using System.ComponentModel.Composition;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using Calvotro.ModuleConfigurator.Plugins.Bi24.BI24IndicatorConfigurator.Properties;

namespace Calvotro.ModuleConfigurator.Plugins.Bi24.BI24IndicatorConfigurator
{
    /// <summary>
    /// The MEF Export attribute publishes this view model as an IPlugin.
    /// </summary>
    [Export(typeof(IPlugin))]
    public class Bi24IndicatorConfiguratorViewModel : NodeEditorBase
    {
        public IndicatorNumber Number1 { get; private set; }
        public IndicatorNumber Number2 { get; private set; }
        public IndicatorNumber Number3 { get; private set; }
        public IndicatorNumber Number4 { get; private set; }

        public override string Name => "BI24Indicator";

        public override Visual View => new Bi24IndicatorConfiguratorView(this);

        public override void SetParameters(IEnumerable<Interfaces.Configurations.IParameter> parameter)
        {
            base.SetParameters(parameter);

            // Each number is created only on the first call, so later calls keep the objects bound
            // to the parameters found at that time.
            if (Number1 == null)
                Number1 = new IndicatorNumber(Parameters.Find(x => x.Tag == "number_1"), Host);

            if (Number2 == null)
                Number2 = new IndicatorNumber(Parameters.Find(x => x.Tag == "number_2"), Host);

            if (Number3 == null)
                Number3 = new IndicatorNumber(Parameters.Find(x => x.Tag == "number_3"), Host);

            if (Number4 == null)
                Number4 = new IndicatorNumber(Parameters.Find(x => x.Tag == "number_4"), Host);
        }

        public override void Refresh() => UpdateAllNumbers();

        protected override void ConnectionChanged(bool isConnected)
        {
            base.ConnectionChanged(isConnected);
            UpdateAllNumbers();
        }

        /// <summary>
        /// This throws a NullReferenceException if it runs before SetParameters has created the
        /// four numbers.
        /// </summary>
        void UpdateAllNumbers()
        {
            Number1.Update();
            Number2.Update();
            Number3.Update();
            Number4.Update();
        }
    }

    /// <summary>
    /// Segment item that also records whether its segment is lit, unlit or has no value. It starts
    /// as IsNull, so a new indicator shows no value.
    /// </summary>
    public class DictValueWithState<T> : DictValue<T>
    {
        public DictValueWithState(Action valueChanged) : base(valueChanged)
        {
            IndicatorState = IndicatorState.IsNull;
        }

        public IndicatorState IndicatorState { get; set; }
    }

    public class IndicatorNumber : ViewModelBase
    {
        /// <summary>
        /// There is one segment per bit of the byte, and the loops below walk segments 0 to 7.
        /// </summary>
        private const int NumberItemsCount = 8;
        private readonly IHostSupervisor hostSupervisor;
        private readonly Interfaces.Configurations.IParameter numberParameter;

        /// <summary>
        /// This is true while this class writes brushes itself. The item callbacks check it so that
        /// those writes are not read back into the parameter.
        /// </summary>
        private bool isSetValuesToIndicator;

        public IndicatorNumber(Interfaces.Configurations.IParameter numberParameter, IHostSupervisor hostSupervisor)
        {
            this.numberParameter = numberParameter;
            this.hostSupervisor = hostSupervisor;

            IndicatorItems = new ObservableDictionary<int, Brush>();
            for (var i = 0; i <= NumberItemsCount; i++)
                IndicatorItems.Add(i, new DictValueWithState<Brush>(() =>
                {
                    if (!isSetValuesToIndicator)
                    {
                        SetValueFromIndicatorItems();
                    }
                }));

            // Reset writes zero rather than null, so after Update every segment is drawn unlit
            // instead of greyed out.
            ResetNumberCommand = new RelayCommand(() => {

                this.numberParameter.CurrentValue = (byte) 0;
                Update();

            });
        }

        public ObservableDictionary<int, Brush> IndicatorItems { get; }

        /// <summary>
        /// A current value of 165 reads "165 (0xA5)", and a null value shows "--".
        /// </summary>
        public object Value => numberParameter.CurrentValue != null
            ? $"{(byte) numberParameter.CurrentValue} (0x{(byte) numberParameter.CurrentValue:X2})"
            : "--";

        /// <summary>
        /// This is true while connected and the value edited here differs from the value the module
        /// holds.
        /// </summary>
        public bool IsNotWriteValue => hostSupervisor.Communicator.IsConnected
                                       && numberParameter.ModuleValueIsNotEqualCurrentValue;

        public System.Windows.Input.ICommand ResetNumberCommand { get; }

        /// <summary>
        /// Both steps are queued with BeginInvoke on the UI dispatcher, so they run later on that
        /// thread, not before Update returns.
        /// </summary>
        public void Update()
        {
            SetValueToIndicatorItems();
            UpdateViewValue();
        }

        private void SetValueToIndicatorItems()
        {
            hostSupervisor.VisualController.Dispatcher.BeginInvoke(new Action(() =>
            {
                isSetValuesToIndicator = true;

                // With no value, the brushes are greyed and every segment's state is cleared.
                if (numberParameter.CurrentValue == null)
                {
                    for (byte indicNumber = 0; indicNumber < NumberItemsCount; indicNumber++)
                    {
                        IndicatorItems[indicNumber].Value = IndicatorParts.GetBrushIndicByNum(indicNumber, IndicatorState.IsNull);
                        ((DictValueWithState<Brush>) IndicatorItems[indicNumber]).IndicatorState = IndicatorState.IsNull;
                    }
                }
                else
                {
                    for (byte indicNumber = 0; indicNumber < NumberItemsCount; indicNumber++)
                    {
                        // Bit n drives segment n. For example, 0x05 lights segments 0 and 2 and
                        // leaves the other six unlit.
                        var indicState = ((byte) numberParameter.CurrentValue & (1 << indicNumber)) != 0
                            ? IndicatorState.Checked
                            : IndicatorState.Unchecked;

                        IndicatorItems[indicNumber].Value = IndicatorParts.GetBrushIndicByNum(indicNumber, indicState);
                        ((DictValueWithState<Brush>) IndicatorItems[indicNumber]).IndicatorState = indicState;
                    }
                }

                isSetValuesToIndicator = false;
            }));
        }

        private void UpdateViewValue() =>
            hostSupervisor.VisualController.Dispatcher.BeginInvoke(new Action(() =>
            {
                RaisePropertyChanged(nameof(Value));
                RaisePropertyChanged(nameof(IsNotWriteValue));
            }));

        private void SetValueFromIndicatorItems()
        {
            byte numberValue = 0b0000_0000;
            bool isAnyIndicNotNull = IndicatorItems.Values.Cast<DictValueWithState<Brush>>()
                .Any(item => item.IndicatorState != IndicatorState.IsNull);

            for (byte indicNumber = 0; indicNumber < NumberItemsCount; indicNumber++)
            {
                var indicWithState = (DictValueWithState<Brush>)IndicatorItems[indicNumber];

                // Once any segment has a state, segments still at IsNull become unlit. A single
                // click on a blank indicator therefore yields a whole byte; clicking segment 3
                // gives 0b0000_1000, which is 8.
                if (isAnyIndicNotNull)
                {
                    isSetValuesToIndicator = true;
                    if (indicWithState.IndicatorState == IndicatorState.IsNull)
                    {
                        indicWithState.Value = IndicatorParts.GetBrushIndicByNum(indicNumber, IndicatorState.Unchecked);
                        indicWithState.IndicatorState = IndicatorState.Unchecked;
                    }
                    isSetValuesToIndicator = false;
                }

                switch (indicWithState.IndicatorState)
                {
                    case IndicatorState.Checked:
                        numberValue |= (byte)(1 << indicNumber);
                        break;
                    case IndicatorState.Unchecked:
                        continue;
                    // When no segment holds a state, the first segment lands here, and the
                    // parameter is cleared to null instead of getting a byte.
                    case IndicatorState.IsNull:
                        numberParameter.CurrentValue = null;
                        UpdateViewValue();
                        return;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            numberParameter.CurrentValue = numberValue;
            UpdateViewValue();
        }
    }

    /// <summary>
    /// IsNull marks a segment with no value behind it, drawn in a darker grey than an unlit one.
    /// </summary>
    public enum IndicatorState
    {
        IsNull,
        Checked,
        Unchecked
    }
}
