/*
 * The other part of BaseMailItem: BindItem keeps the Outlook item under both names the wrapper
 * uses and subscribes the item's events (send, open, close, read, reply, reply all, forward)
 * through ManagedOffice ItemEvents; UnbindItem removes them and forgets the item, and does nothing
 * when no item is bound (RDOMailItem never binds).
 */
using ManagedOffice;
using Ol = Microsoft.Office.Interop.Outlook;

namespace MessageLock
{
    public abstract partial class BaseMailItem
    {
        /// <summary>
        /// Event view of the bound item, null while nothing is bound.
        /// </summary>
        private ItemEvents _itemEvents = null;

        protected void BindItem(object item)
        {
            Log.Debug("BaseMailItem.BindItem");
            _moMailItem = (Ol.MailItem)item;
            m_BindedMailItem = item;
            _itemEvents = (ItemEvents)COMWrapper.Wrap(item, typeof(ItemEvents));
            _itemEvents.ItemSend += DoItemSend;
            _itemEvents.ItemOpen += DoItemOpen;
            _itemEvents.ItemClose += DoItemClose;
            _itemEvents.ItemRead += DoItemRead;
            _itemEvents.ItemReply += DoItemReply;
            _itemEvents.ItemReplyAll += DoItemReplyAll;
            _itemEvents.ItemForward += DoItemForward;
        }

        protected void UnbindItem()
        {
            Log.Debug("BaseMailItem.UnbindItem");
            if (null != _itemEvents)
            {
                _itemEvents.ItemSend -= DoItemSend;
                _itemEvents.ItemOpen -= DoItemOpen;
                _itemEvents.ItemClose -= DoItemClose;
                _itemEvents.ItemRead -= DoItemRead;
                _itemEvents.ItemReply -= DoItemReply;
                _itemEvents.ItemReplyAll -= DoItemReplyAll;
                _itemEvents.ItemForward -= DoItemForward;
                _itemEvents = null;
            }
            _moMailItem = null;
            m_BindedMailItem = null;
        }
    }

    /// <summary>
    /// MAPI property tags read and written through the Redemption Fields indexers.
    /// </summary>
    public static class FieldsId
    {
        /// <summary>
        /// PR_ATTACH_CONTENT_ID: the content ID that inline images are referenced by (cid:).
        /// </summary>
        public const int AttachmentContentId = 0x3712001E;
    }
}
