/*
 * Exports a plugin whose command fills derived parameters by dividing source readings by fixed
 * coefficients. For each of four channels it looks up three source and three result parameters by
 * tag and address. It writes source divided by coefficient into each result and collects an error
 * message for each pair it cannot compute. It then refreshes the host's default editor and shows
 * the counts and errors in a message box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Calvotro.ModuleConfigurator.Common.MVVM;
using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;

namespace Calvotro.ModuleConfigurator.Plugins.MK32.MK32VariableRpm1F_Temp
{
    [Export(typeof(IPlugin))]
    public class MK32VariableRpm1FViewModel : NodeEditorBase
    {
        public MK32VariableRpm1FViewModel()
        {
            Coef_5=2; Coef_20=3.81f; Coef_100=3.94f;
            // The command works through every pair when invoked. CalculateValue reports failures
            // through a callback instead of throwing, so one missing parameter does not stop the
            // remaining calculations.
            CalcCalibrValues=new RelayCommand(()=>
                {
                    List<string> errors = new List<string>();
                    // Twelve calculations: four channels times three values. The summary reports
                    // this count minus the number of errors collected.
                    int count=12;
                    int startSrc=StartSrcAddress;
                    int startRes=StartResAddress;
                    // Each channel's block starts 256 addresses after the previous one, and the
                    // three values sit 4 apart within it. With the base addresses, channel 2 reads
                    // AdcRMS_20_2 at 1352 and writes AdcRMS1F_20_2 at 1364.
                    for (int i=1;i<=4;i++,startSrc+=256,startRes+=256)
                    {
                        var src5=Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(ParameterPrefix+"_5_"+i,startSrc);
                        var src20=Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(ParameterPrefix+"_20_"+i,startSrc+4);
                        var src100=Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(ParameterPrefix+"_100_"+i,startSrc+8);                        
                        var res5=Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(ParameterPrefix+"1F_5_"+i,startRes);
                        var res20=Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(ParameterPrefix+"1F_20_"+i,startRes+4);
                        var res100=Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(ParameterPrefix+"1F_100_"+i,startRes+8);
                        CalculateValue(src5,res5,Coef_5,(s)=>{errors.Add(s);});
                        CalculateValue(src20,res20,Coef_20,(s)=>{errors.Add(s);});
                        CalculateValue(src100,res100,Coef_100,(s)=>{errors.Add(s);});
                    }
                    // Runs once, after all result values have been written.
                    Host.DefaultNodeEditor.Refresh();
                    StringBuilder sb=new StringBuilder();
                    errors.ForEach(x=>sb.AppendLine(x));
                    Host.VisualController.ShowMessageBox(string.Format("Расчитано {0}\n\nНе рассчитано {1}\n{2}",count-errors.Count,errors.Count,sb),MessageBoxButton.OK, System.Windows.Forms.MessageBoxIcon.Asterisk, null);                    
                });
        }

        public override string Name
        {
            get { return "MK32VariableRpm1F_Temp"; }
        }

        /// <summary>
        /// Subclasses override the prefix and both start addresses to run the same calculation on
        /// another parameter set, as the AdcPP plugin does.
        /// </summary>
        public virtual string ParameterPrefix{get{return "AdcRMS";}}

        public virtual int StartSrcAddress { get { return 1092; } }
        
        public virtual int StartResAddress { get { return 1104; } }

        public float Coef_5{get;set;}

        public float Coef_20{get;set;}

        public float Coef_100{get;set;}

        public ICommand CalcCalibrValues { get; set; }

        public object DefaultPlugin
        {
            get {return Host.DefaultNodeEditor.View;}
        }

        /// <summary>
        /// Each read builds a new view holding this view model.
        /// </summary>
        public override System.Windows.Media.Visual View
        {
            get { return new MK32VariableRpm1FView(this); }
        }

        /// <summary>
        /// Leaves res unchanged on any failure. For example, a source value of 7.62 with
        /// coefficient 3.81 stores 2.
        /// </summary>
        private void CalculateValue(IParameter src, IParameter res, float coef, Action<string> error)
        {
            if (src==null){error("параметр src не найден");return;}
            if (res==null){error("параметр res не найден");return;}            
            if (src.CurrentValue==null){error("нет значения параметра '"+src.Name+"'");return;}
            float srcValue;
            // The value is parsed from its string form, so any value whose text reads as a float
            // under the current culture is accepted.
            if (!float.TryParse(src.CurrentValue.ToString(),out srcValue)){error("ошибка конвертации значения параметра "+src.Name); return;}
            res.CurrentValue=srcValue/coef;            
        }

        public override void RefreshRefreshingParameters()
        {
            Host.DefaultNodeEditor.RefreshRefreshingParameters();
        }
    }
}
