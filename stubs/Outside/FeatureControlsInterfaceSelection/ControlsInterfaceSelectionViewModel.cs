// Stand-in for the outside plugin view model
// FeatureControlsInterfaceSelection.ControlsInterfaceSelectionViewModel: the control interfaces a
// device offers (one parameter per interface, named after it) and the index of the selected one.
using System.Collections.Generic;
using FeatureGenerics.ViewModel;
using Utility;

namespace FeatureControlsInterfaceSelection
{
    public class ControlsInterfaceSelectionViewModel : FeatureViewModel
    {
        public ControlsInterfaceSelectionViewModel(int featureVersion)
            : base(FeatureSet.ControlsInterfaceSelection.FeatureId, FeatureSet.ControlsInterfaceSelection.LongName, featureVersion)
        {
            HasEnabled = false;
            InitializeParameterDictionary();
        }

        public ContainerParameter<Parameter<string>> AvailableInterfaces => (ContainerParameter<Parameter<string>>)Parameters[nameof(AvailableInterfaces)];

        public Parameter<int> SelectedInterface => (Parameter<int>)Parameters[nameof(SelectedInterface)];

        /// <summary>Offers these interfaces (in this order); the selection goes back to the first.</summary>
        public void SetAvailableInterfaces(IEnumerable<string> interfaces)
        {
            AvailableInterfaces.Parameters.Clear();
            foreach (string name in interfaces)
                AvailableInterfaces.Parameters.Add(new Parameter<string>(name, name, name));
            SelectedInterface.Max = AvailableInterfaces.Parameters.Count - 1;
            SelectedInterface.Value = 0;
        }

        /// <summary>Selects the offered interface at this index (featureIds: not used by the stand-in).</summary>
        public void SetSelectedInterface(int index, List<string> featureIds = null)
        {
            SelectedInterface.Value = index;
        }

        public override void InitializeParameterDictionary()
        {
            Parameters[nameof(AvailableInterfaces)] = new ContainerParameter<Parameter<string>>(nameof(AvailableInterfaces), nameof(AvailableInterfaces));
            Parameters[nameof(SelectedInterface)] = new Parameter<int>(nameof(SelectedInterface), nameof(SelectedInterface)) { Min = 0 };
        }
    }
}
