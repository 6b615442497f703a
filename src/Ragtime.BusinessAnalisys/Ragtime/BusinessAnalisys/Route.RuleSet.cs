#pragma warning disable 108
namespace Ragtime.BusinessAnalisys
{
    using Ragtime.Dev;
    using System;
    using Ragtime.ViewModel;

    public partial class Route
    {
		
        [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
        public class RuleSet : ViewModel.IRuleSet
        {
            


            public ViewModel.FieldState DocType = new ViewModel.FieldState{
                ReadOnly = false, 
                Hidden = false, 
                Required = false, 
                Recommended = false, 
                Disabled = false
                
            };

            
           
            public ViewModel.FieldState InstanceName = new ViewModel.FieldState{
                ReadOnly = false, 
                Hidden = false, 
                Required = false, 
                Recommended = false, 
                Disabled = false
                
            };




            public void ForEach(Action<FieldState> action)
            {
                if (action == null) return;
                    

                action(DocType);
                
                action(InstanceName);
                

            }

            public void ReadOnly() => ForEach(a => a.ReadOnly = true);

            public void TurnRecommendedIntoRequired() => ForEach(a =>
            {
                if (a.Recommended == true)
                    a.Required = true;
            });

        }
    }
}
