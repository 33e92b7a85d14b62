/*
 * Main view showing one chart built from a copy of the given chart data and kept in step with its
 * context. When the context's selected trial changes, the chart takes the new jump, trial and
 * repeat index only if they belong to the same context and jump type; when the athlete changes,
 * the chart's athlete is replaced. With a null context no updates are received.
 */
using System.ComponentModel;
using JumpDemoPlus.Model;
using JumpDemoPlus.Service;
using ELTENOR.Model;

namespace JumpDemoPlus.ViewModel
{
    //##########################################################################
    //*************************** SingleChart ***************************
    //##########################################################################

    public class SingleChartViewModel : MainViewModel
    {
        //==================================================
        
        public override MainViewTypeEnum ViewType => MainViewTypeEnum.SingleChart;
        
        //==================================================
        
        private Context Context { get; }
        
        //--------------------------------------------------
        
        public ChartViewModel SingleChart { get; }
        
        //==================================================
        
        public SingleChartViewModel(Context context, ChartData chartData)
        {
            Context = context;
            
            SingleChart = ChartViewModel.Create(chartData.Copy(), false);
            
            if (Context != null)
            {
                Context.PropertyChanged += Context_PropertyChanged;
            }
        }
        
        protected override void Unlink()
        {
            if (Context != null)
            {
                Context.PropertyChanged -= Context_PropertyChanged;
            }
            
            // The chart is owned here and disposed with this view model.
            SingleChart?.Dispose();
        }
        
        private void Context_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Context.SelectedTrial))
            {
                TrialSelect st = Context.SelectedTrial;
                Trial selectedTrial = st?.ItemData;
                Jump selectedJump = st?.Jump;
                // A selection without trial data or a jump has nothing to plot.
                if (st == null || selectedTrial == null || selectedJump == null) return;
                //... check update item
                ChartData chartData = SingleChart?.ChartData;
                // A null chart makes the first test true and returns; e.g. a selection in context
                // 1 while the chart shows context 0, or one of another jump type, is ignored.
                if (chartData?.ContextIdx != Context.Index || selectedJump.JumpType != chartData.JumpType) return;
                chartData.SetJumpTrialRep(selectedJump, selectedTrial, st.RepeatIdx);
                
            }
            else if (e.PropertyName == nameof(Context.Athlete))
            {
                ChartData chartData = SingleChart?.ChartData;
                if (chartData == null) return;
                chartData.Athlete = Context.Athlete;
            }
            
        }

    }
    
}
