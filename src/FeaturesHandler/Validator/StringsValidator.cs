using FeaturesHandler.ViewModel;
using FeaturesHandler.Validator;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace FeaturesHandler.Validator
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [DebuggerNonUserCode]
    internal class StringsValidator
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal StringsValidator()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(StringLookup.Get(30521), typeof(StringsValidator).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string BackgroundLightTooHigh
        {
            get
            {
                return ResourceManager.GetString(StringLookup.Get(30562), resourceCulture);
            }
        }

        internal static string EcoLevelExceedsTuning
        {
            get
            {
                return ResourceManager.GetString(StringLookup.Get(30352), resourceCulture);
            }
        }

        internal static string FieldTaskTuningTooLow
        {
            get
            {
                return ResourceManager.GetString(StringLookup.Get(30383), resourceCulture);
            }
        }

        internal static string BackgroundLevelInvalid
        {
            get
            {
                return ResourceManager.GetString(StringLookup.Get(30408), resourceCulture);
            }
        }

        internal static string TuningValueOutOfRange
        {
            get
            {
                return ResourceManager.GetString(StringLookup.Get(30450), resourceCulture);
            }
        }

        internal static string ArgumentErrorMessage
        {
            get
            {
                return ResourceManager.GetString(StringLookup.Get(30245), resourceCulture);
            }
        }
    }
}
