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
            // Every channel sits 256 addresses after the previous one, and within a channel the 5,
            // 20 and 100 points are 4 apart. Channel 2 of the base plug-in reads 1348, 1352 and
            // 1356.
            CulcCalibrValues=new RelayCommand(()=>
                {
                    List<string> errors = new List<string>();
                    // Four channels by three points gives 12. The calculated figure is 12 minus
                    // the error count, since each failed point adds exactly one error.
                    int count=12;
                    int start_src=StartSrcAddress;
                    int start_res=StartResAddress;
                    // A missing or bad point only records an error, so the other points are still
                    // calculated and every channel is processed.
                    for (int i=1;i<=4;i++,start_src+=256,start_res+=256)
                    {
                        var src_5=Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(ParameterPrefix+"_5_"+i,start_src);
                        var src_20=Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(ParameterPrefix+"_20_"+i,start_src+4);
                        var src_100=Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(ParameterPrefix+"_100_"+i,start_src+8);                        
                        var res_5=Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(ParameterPrefix+"1F_5_"+i,start_res);
                        var res_20=Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(ParameterPrefix+"1F_20_"+i,start_res+4);
                        var res_100=Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(ParameterPrefix+"1F_100_"+i,start_res+8);
                        CalculateValue(src_5,res_5,Coef_5,(s)=>{errors.Add(s);});
                        CalculateValue(src_20,res_20,Coef_20,(s)=>{errors.Add(s);});
                        CalculateValue(src_100,res_100,Coef_100,(s)=>{errors.Add(s);});
                    }
                    // The editor refreshes once, after all results are written, so it shows the
                    // new values.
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

        public virtual string ParameterPrefix{get{return "AdcRMS";}}

        public virtual int StartSrcAddress { get { return 1092; } }
        
        public virtual int StartResAddress { get { return 1104; } }

        public float Coef_5{get;set;}

        public float Coef_20{get;set;}

        public float Coef_100{get;set;}

        public ICommand CulcCalibrValues { get; set; }

        public object DefaultPlugin
        {
            get {return Host.DefaultNodeEditor.View;}
        }

        public override System.Windows.Media.Visual View
        {
            get { return new MK32VariableRpm1FView(this); }
        }

        /// <summary>
        /// Writes src divided by coef into res. A src of 7.62 with a coefficient of 3.81 gives 2.
        /// When the checks fail, the error is reported and res is left unchanged.
        /// </summary>
        private void CalculateValue(IParameter src, IParameter res, float coef, Action<string> error)
        {
            if (src==null){error("параметр src не найден");return;}
            if (res==null){error("параметр res не найден");return;}            
            if (src.CurrentValue==null){error("нет значения параметра '"+src.Name+"'");return;}
            float src_val;
            // The value goes through its text form, so parsing follows the current culture's
            // number format.
            if (!float.TryParse(src.CurrentValue.ToString(),out src_val)){error("ошибка конвертации значения параметра "+src.Name); return;}
            res.CurrentValue=src_val/coef;            
        }

        public override void RefreshRefreshingParameters()
        {
            Host.DefaultNodeEditor.RefreshRefreshingParameters();
        }
    }
}
