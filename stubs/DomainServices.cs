// Stand-in for the server side of WCF RIA Services, which no registry serves here: only what
// ChinookDomainService and its host call.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Objects;
using System.Linq;
using System.ServiceModel.DomainServices.Server;

namespace System.ServiceModel.DomainServices.Hosting
{
    [AttributeUsage(AttributeTargets.Class)]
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

        public object Entity { get; private set; }
        public object OriginalEntity { get; private set; }
        public DomainOperation Operation { get; private set; }
    }

    public class ChangeSet
    {
        public ChangeSet(IEnumerable<ChangeSetEntry> entries)
        {
            ChangeSetEntries = entries.ToList();
        }

        public IList<ChangeSetEntry> ChangeSetEntries { get; private set; }

        public object GetOriginal(object entity)
        {
            return ChangeSetEntries.First(e => e.Entity == entity).OriginalEntity;
        }
    }

    public abstract class DomainService
    {
        protected ChangeSet ChangeSet { get; private set; }

        // Hands each entry to the method named by the operation and the entity's type (InsertTrack,
        // UpdateTrack, DeleteTrack), then persists the changes.
        public virtual void Submit(ChangeSet changeSet)
        {
            ChangeSet = changeSet;
            foreach (ChangeSetEntry entry in changeSet.ChangeSetEntries)
            {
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
        // Attaches the entity unchanged, then marks modified what differs from the original, or every
        // property when there is no original.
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
