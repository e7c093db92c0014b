/*
 * A MEF-exported factory that creates WxmlDataMapper instances and identifies itself by a fixed
 * string Id.
 */
using FenleRo.Rin.RinPlayerContracts;
using System.ComponentModel.Composition;

namespace FenleRo.Rin.RinDataMapper
{
    [Export(typeof(IFactory))]
    public class WxmlDataMapperFactory : IRinDataMapperFactory, IFactory
    {
        public IRinDataMapper CreateInstance(string mediaFileUri, string layoutUri)
        {
            // Both URIs pass through unchanged, and the factory keeps no state between calls.
            return new WxmlDataMapper(mediaFileUri, layoutUri);
        }

        public string Id
        {
            get
            {
                return "FenleRo.Rin.RinDataMapper.WxmlDataMapper";
            }
        }
    }
}
