using System;
using System.Collections.Specialized;
using Zensano.Tenant.Mobile.Core;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    /// <summary>
    /// A class for managing behaviors as a collection
    /// </summary>
    public class AttachableBehaviorCollection<B, Receiver> : ObservableCollectionFast<B> where B : Behavior where Receiver : VisualElement
    {
        /// <summary>
        /// Receiver this collection is attached to
        /// </summary>
        public Receiver AttachedTo { get; private set; }

        /// <summary>
        /// The handler is subscribed here and removed only by Detach. After Detach, added behaviors
        /// are no longer attached.
        /// </summary>
        public AttachableBehaviorCollection()
            : base()
        {
            this.CollectionChanged +=
                new NotifyCollectionChangedEventHandler(
                    Collection_CollectionChanged);
        }

        /// <summary>
        /// Allows the collection to be attached to an receiver
        /// </summary>
        /// <param name="bindable">The element that this collection is to be attached to</param>
        public void AttachTo(Receiver bindable)
        {
            if (bindable == null)
            {
                throw new ArgumentNullException("bindable");
            }

            // Only stores the receiver. Behaviors already in the collection are not attached now;
            // only items added later are.
            this.AttachedTo = bindable;
        }

        /// <summary>
        /// Called to detach the collection
        /// </summary>
        public void Detach()
        {
            this.CollectionChanged -=
                new NotifyCollectionChangedEventHandler(
                    Collection_CollectionChanged);

            AttachedTo = default(Receiver);
        }

        private void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only the CoreBehavior<Entry> over Entry form reacts. For any other type arguments
            // the cast fails and additions are ignored.
            var sourceCollection = sender as AttachableBehaviorCollection<CoreBehavior<Entry>, Entry>;

            if (sourceCollection == null)
            {
                return;
            }

            // Removals, replacements and resets detach nothing.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var addedItem in e.NewItems)
                {
                    var newBehavior = addedItem as CoreBehavior<Entry>;

                    if (newBehavior != null)
                    {
                        // Before AttachTo is called this is null, and null is what the behavior
                        // receives.
                        var bindable = sourceCollection.AttachedTo;

                        newBehavior.OnAttachedToExposed(bindable);
                    }
                }
            }
        }
    }
}
