// Stand-in for WCF RIA Services' server side, which no registry serves: what ChinookDomainService and its host call.
using System.Collections.Generic;
using System.Data;
using System.Data.Objects;
using System.Linq;
using System.ServiceModel.DomainServices.Server;

namespace System.ServiceModel.DomainServices.Hosting
{
    public sealed class EnableClientAccessAttribute : Attribute
    {
    }
}

namespace System.ServiceModel.DomainServices.Server
{
    public enum DomainOperation
    {
        Insert,
        Update,
        Delete
    }

    public class ChangeSetEntry
    {
        public ChangeSetEntry(object entity, object originalEntity, DomainOperation operation)
        {
            Entity = entity;
            OriginalEntity = originalEntity;
            Operation = operation;
        }

        public object Entity { get; }
        public object OriginalEntity { get; }
        public DomainOperation Operation { get; }
    }

    public class ChangeSet
    {
        public ChangeSet(IEnumerable<ChangeSetEntry> entries)
        {
            ChangeSetEntries = entries.ToList();
        }

        public IList<ChangeSetEntry> ChangeSetEntries { get; }

        public T GetOriginal<T>(T entity) where T : class
        {
            return (T)ChangeSetEntries.First(e => e.Entity == entity).OriginalEntity;
        }
    }

    public abstract class DomainService
    {
        protected ChangeSet ChangeSet { get; private set; }

        // Hands each entry to the method named by operation and type (InsertTrack, ...), then saves.
        public virtual void Submit(ChangeSet changeSet)
        {
            ChangeSet = changeSet;
            foreach (ChangeSetEntry entry in changeSet.ChangeSetEntries)
            {
                // Dispatch is by operation name plus type name alone. Unlike WCF RIA Services,
                // whose Submit authorizes and validates the change set before invoking methods and
                // returns a bool, this stub does neither and returns nothing.
                string name = entry.Operation + entry.Entity.GetType().Name;
                GetType().GetMethod(name, new[] { entry.Entity.GetType() }).Invoke(this, new[] { entry.Entity });
            }
            PersistChangeSet();
        }

        protected abstract void PersistChangeSet();
    }
}

namespace System.ServiceModel.DomainServices.EntityFramework
{
    public abstract class LinqToEntitiesDomainService<TContext> : DomainService where TContext : ObjectContext, new()
    {
        private TContext objectContext;

        protected TContext ObjectContext
        {
            get { return objectContext ?? (objectContext = new TContext()); }
        }

        protected override void PersistChangeSet()
        {
            ObjectContext.SaveChanges();
        }
    }

    public static class ObjectContextExtensions
    {
        // Marks modified what differs from the original, or everything when there is none.
        public static void AttachAsModified<T>(this ObjectSet<T> objectSet, T current, T original) where T : class
        {
            objectSet.Attach(current);
            if (original == null)
            {
                objectSet.Context.ObjectStateManager.ChangeObjectState(current, EntityState.Modified);
            }
            else
            {
                objectSet.ApplyOriginalValues(original);
            }
        }
    }
}
