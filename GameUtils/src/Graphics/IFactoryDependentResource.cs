/*
 * Internal resource contract whose implementers receive a Data.Factory through FactoryChanged.
 */
namespace GameUtils.Graphics
{
    interface IFactoryDependentResource : IResource
    {
        void FactoryChanged(Data.Factory factory);
    }
}
