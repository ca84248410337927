// Stand-in for the outside factory-link cloud database (DatabaseHandler.EcoFactoryLink). The cloud
// can't be had: LocalCloudDatabaseHandler answers from a plain in-memory list that the host or a
// test fills.
using System;
using System.Collections.Generic;

namespace DatabaseHandler.EcoFactoryLink
{
    public interface ICloudDatabaseHandler
    {
        List<LuminaireType> GetLuminaireTypes();
    }

    public class LuminaireType
    {
        public string IdLuminaire12Nc { get; set; }

        public string LuminaireVersion { get; set; }

        public DateTime CreateDate { get; set; }
    }

    public class LocalCloudDatabaseHandler : ICloudDatabaseHandler
    {
        /// <summary>The luminaire types the "cloud" holds.</summary>
        public List<LuminaireType> LuminaireTypes { get; } = new List<LuminaireType>();

        public List<LuminaireType> GetLuminaireTypes()
        {
            return new List<LuminaireType>(LuminaireTypes);
        }
    }
}
