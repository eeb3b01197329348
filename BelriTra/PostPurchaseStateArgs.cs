using PrineFen.Foundation;

namespace BelriTra
{
    /// <summary>
    /// Post-purchase game arguments: the game of the bought item and the item.
    /// </summary>
    public class PostPurchaseStateArgs : StateArgs
    {
        public PostPurchaseStateArgs(IStorePostPurchaseInfo info, IStoreItem item)
        {
            Info = info;
            Item = item;
        }

        public IStorePostPurchaseInfo Info { get; private set; }

        public IStoreItem Item { get; private set; }
    }
}
