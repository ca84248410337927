using System.Collections.Generic;
using System.Data;
using CommLayerInterface;
using NetworkLayout;
using CommLayer;
using FeatureGenerics.Scripts;

/// <summary>
/// Base of the luminaire feature, holds the luminaire data table
/// </summary>
internal abstract class LuminaireFeatureBase : FeatureScript
{
    /// <summary>
    /// Read the luminaire from the device
    /// </summary>
    protected abstract void ReadLuminaire(NetworkNode node);

    /// <summary>
    /// Write the luminaire to the device
    /// </summary>
    protected abstract void WriteLuminaire(string luminaire, NetworkNode node);

    /// <summary>
    /// Process the read luminaire data
    /// </summary>
    protected abstract void ProcessReadLuminaireName(CommunicationMessage message);

    /// <summary>
    /// C'tor
    /// </summary>
    /// <param name="commManager">dependency injection for comm manager</param>
    protected LuminaireFeatureBase(ICommunicationManager commManager)
        : base(commManager, null)
    {
        // The table and its single column share one name, which is also the key in FeatureData.
        var luminaireTable = new DataTable(Utility.FeatureSet.EcoFactoryLink.Luminaire);
        luminaireTable.Columns.Add(Utility.FeatureSet.EcoFactoryLink.Luminaire, typeof(string));
        // Registered once in the constructor; the other members expect this key to exist.
        FeatureData.Add(Utility.FeatureSet.EcoFactoryLink.Luminaire, luminaireTable);
    }

    /// <summary>
    /// Clear the luminaire data and read it again from the device
    /// </summary>
    internal void ResetLuminaireTable(NetworkNode node)
    {
        // Cleared before the read is queued so the table holds only the name from this read.
        FeatureData[Utility.FeatureSet.EcoFactoryLink.Luminaire].Clear();
        QueueAction(() => ReadLuminaire(node), Utility.FeatureSet.EcoFactoryLink.Luminaire, ReadWriteStatus.Read, node);
    }

    /// <summary>
    /// Clear the luminaire data and write the luminaire to the device
    /// </summary>
    internal void SetLuminaire(string luminaire, NetworkNode node)
    {
        // The write adds no row, so the table stays empty until a later read.
        FeatureData[Utility.FeatureSet.EcoFactoryLink.Luminaire].Clear();
        QueueAction(() => WriteLuminaire(luminaire, node), Utility.FeatureSet.EcoFactoryLink.Luminaire, ReadWriteStatus.Write, node);
    }

    /// <summary>
    /// Add the luminaire to the feature data
    /// </summary>
    protected void AddLuminaireRow(string luminaire)
    {
        // One string cell per row, matching the single column created in the constructor.
        FeatureData[Utility.FeatureSet.EcoFactoryLink.Luminaire].Rows.Add(new object[] { luminaire });
    }
}

/// <summary>
/// Traceability luminaire feature
/// </summary>
/// <remarks>Both reading and writing from the same memory bank hence both in one feature</remarks>
internal class LuminaireFeature : LuminaireFeatureBase
{
    private const ushort FEATURE_MB = 0xCF82;

    private const byte LUMINAIRE_ADDR = 3;

    /// <summary>
    /// Reads always take the full 32 bytes, whatever the length of the stored name.
    /// </summary>
    private const int LUMINAIRE_MAXSIZE = 32;     // These 32 chars can be saved from addr 3 to 34.

    private const char PADDING_CHARACTER = '\0';

    /// <summary>
    /// C'tor
    /// </summary>
    /// <param name="commManager">dependency injection for comm manager</param>
    public LuminaireFeature(ICommunicationManager commManager)
        : base(commManager)
    {
    }

    /// <summary>
    /// Implement base method
    /// </summary>
    public override List<ushort> UsedMemoryBanks()
    {
        return new List<ushort> { FEATURE_MB };
    }

    /// <summary>
    /// Implement base method
    /// </summary>
    protected override void ReadLuminaire(NetworkNode node)
    {
        ReadMemoryBank(FEATURE_MB, LUMINAIRE_ADDR, LUMINAIRE_MAXSIZE, ProcessReadLuminaireName, node);
    }

    /// <summary>
    /// Implement base method
    /// </summary>
    protected override void WriteLuminaire(string luminaire, NetworkNode node)
    {
        //Fill the luminaire name with padding length (or cut it) since even if luminaire name shorter than that, then data second addresses given
        //from device might not be 100% initialized
        luminaire = luminaire.PadRight(LUMINAIRE_MAXSIZE, PADDING_CHARACTER);
        // PadRight never shortens, so names longer than 32 characters are cut here; e.g. 40
        // characters become the first 32.
        if (luminaire.Length > LUMINAIRE_MAXSIZE)
            luminaire = luminaire.Remove(LUMINAIRE_MAXSIZE);
        // ASCII encoding gives one byte per character, so exactly 32 bytes are written; characters
        // outside ASCII become '?'.
        var luminaireAsBytes = System.Text.Encoding.ASCII.GetBytes(luminaire);
        // The bank is unlocked just around the write and locked again straight after it.
        UnlockMemoryBank(FEATURE_MB, node);
        WriteMemoryBank(FEATURE_MB, LUMINAIRE_ADDR, luminaireAsBytes, node);
        LockMemoryBank(FEATURE_MB, node);
    }

    /// <summary>
    /// Read the luminaire name
    /// </summary>
    protected override void ProcessReadLuminaireName(CommunicationMessage message)
    {
        var luminaire = System.Text.Encoding.ASCII.GetString(message.Data);
        // Removes the padding added on write from both ends, so a name shorter than 32 characters
        // is returned without trailing nulls.
        luminaire = luminaire.Trim(PADDING_CHARACTER);
        AddLuminaireRow(luminaire);
    }
}
