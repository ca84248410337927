// Stand-in for the outside data texts (Languages.Datas): each text is its own name.
namespace Languages
{
    public static class Datas
    {
        public static string Feature_FactoryLinkLuminaireType => nameof(Feature_FactoryLinkLuminaireType);
        public static string Feature_FactoryLinkLuminaireVersion => nameof(Feature_FactoryLinkLuminaireVersion);
    }
}
