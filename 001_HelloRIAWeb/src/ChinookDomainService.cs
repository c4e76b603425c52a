/*
 * Exposes music track rows to RIA Services clients: an Entity Framework ObjectContext supplies the
 * Tracks set, Track carries one row's columns with change notifications on every setter, and the
 * domain service queries tracks by name prefix and applies client inserts, updates and deletes to
 * that context. Queries return IQueryable, so the filter is translated into the database query
 * rather than run in memory. On submit, the service methods only register each change with the
 * context's state manager, and the LinqToEntitiesDomainService base class persists them
 * afterwards.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.DomainServices.EntityFramework;
using System.ServiceModel.DomainServices.Hosting;
using System.ServiceModel.DomainServices.Server;

namespace HelloRIA.Web
{
    /// <summary>
    /// Object context bound to the ChinookEntities container; every constructor passes that
    /// container name so the Tracks entity set can be resolved against the model.
    /// </summary>
    public class ChinookEntities : global::System.Data.Objects.ObjectContext
    {
        
        /// <summary>
        /// Initializes a new ChinookEntities object using the connection string found in the 'ChinookEntities' section of the application configuration file.
        /// </summary>
        public ChinookEntities() : 
                base("name=ChinookEntities", "ChinookEntities")
        {
            // Each constructor turns lazy loading on, so related entities load on first access
            // instead of needing an explicit Include or Load.
            this.ContextOptions.LazyLoadingEnabled = true;
        }
        
        /// <summary>
        /// Initialize a new ChinookEntities object.
        /// </summary>
        public ChinookEntities(string connectionString) : 
                base(connectionString, "ChinookEntities")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }
        
        /// <summary>
        /// Initialize a new ChinookEntities object.
        /// </summary>
        public ChinookEntities(global::System.Data.EntityClient.EntityConnection connection) : 
                base(connection, "ChinookEntities")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }
        
        /// <summary>
        /// Cache for the Tracks set; it stays null until the property is first read.
        /// </summary>
        private global::System.Data.Objects.ObjectSet<Track> _Tracks;
        
        /// <summary>
        /// There are no comments for Tracks in the schema.
        /// </summary>
        public global::System.Data.Objects.ObjectSet<Track> Tracks
        {
            get
            {
                // Creates the object set only once per context, so every later read returns the
                // same instance.
                if ((this._Tracks == null))
                {
                    // The string must equal the entity set name in the model, or creation fails at
                    // run time.
                    this._Tracks = base.CreateObjectSet<Track>("Tracks");
                }
                return this._Tracks;
            }
        }
        
        /// <summary>
        /// Deprecated Method for adding a new object to the Tracks EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToTracks(Track track)
        {
            // Adds the entity in the Added state under the named set, which is the same effect as
            // Tracks.AddObject.
            base.AddObject("Tracks", track);
        }
    }
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="ChinookModel", Name="Track")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public class Track : global::System.Data.Objects.DataClasses.EntityObject
    {
        /// <summary>
        /// Create a new Track object.
        /// </summary>
        /// <param name="trackId">Initial value of the TrackId property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        /// <param name="mediaTypeId">Initial value of the MediaTypeId property.</param>
        /// <param name="milliseconds">Initial value of the Milliseconds property.</param>
        /// <param name="unitPrice">Initial value of the UnitPrice property.</param>
        public static Track CreateTrack(int trackId, string name, int mediaTypeId, int milliseconds, decimal unitPrice)
        {
            // Fills only the columns marked non-nullable; AlbumId, GenreId, Composer and Bytes
            // stay null until set separately.
            Track track = new Track();
            track.TrackId = trackId;
            track.Name = name;
            track.MediaTypeId = mediaTypeId;
            track.Milliseconds = milliseconds;
            track.UnitPrice = unitPrice;
            return track;
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int TrackId
        {
            get
            {
                return this._TrackId;
            }
            set
            {
                // Reassigning the current key value returns without notifications, so the change
                // tracker never sees a key change that did not happen.
                if ((this._TrackId != value))
                {
                    // Changing must be reported before the field is written and Changed after, so
                    // the tracker can take the old value first and then mark the property
                    // modified.
                    this.ReportPropertyChanging("TrackId");
                    this._TrackId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("TrackId");
                }
            }
        }
        private int _TrackId;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                this.ReportPropertyChanging("Name");
                // Passing false marks Name as non-nullable, so SetValidValue rejects a null string
                // with an exception before the field is written.
                this._Name = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Name");
            }
        }
        private string _Name;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<int> AlbumId
        {
            get
            {
                return this._AlbumId;
            }
            set
            {
                this.ReportPropertyChanging("AlbumId");
                // Nullable columns pass through SetValidValue unchanged, so assigning null clears
                // AlbumId.
                this._AlbumId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("AlbumId");
            }
        }
        private global::System.Nullable<int> _AlbumId;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int MediaTypeId
        {
            get
            {
                return this._MediaTypeId;
            }
            set
            {
                this.ReportPropertyChanging("MediaTypeId");
                this._MediaTypeId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("MediaTypeId");
            }
        }
        private int _MediaTypeId;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<int> GenreId
        {
            get
            {
                return this._GenreId;
            }
            set
            {
                this.ReportPropertyChanging("GenreId");
                this._GenreId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("GenreId");
            }
        }
        private global::System.Nullable<int> _GenreId;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Composer
        {
            get
            {
                return this._Composer;
            }
            set
            {
                this.ReportPropertyChanging("Composer");
                // Passing true lets Composer hold null, matching IsNullable=true on its attribute.
                this._Composer = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Composer");
            }
        }
        private string _Composer;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int Milliseconds
        {
            get
            {
                return this._Milliseconds;
            }
            set
            {
                this.ReportPropertyChanging("Milliseconds");
                // Unlike TrackId, this and the other non-key setters report a change even when the
                // same value is reassigned.
                this._Milliseconds = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Milliseconds");
            }
        }
        private int _Milliseconds;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<int> Bytes
        {
            get
            {
                return this._Bytes;
            }
            set
            {
                this.ReportPropertyChanging("Bytes");
                this._Bytes = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Bytes");
            }
        }
        private global::System.Nullable<int> _Bytes;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public decimal UnitPrice
        {
            get
            {
                return this._UnitPrice;
            }
            set
            {
                this.ReportPropertyChanging("UnitPrice");
                this._UnitPrice = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("UnitPrice");
            }
        }
        private decimal _UnitPrice;
    }
    
    // The DomainService inherits from a EntityFramework DomainService derived from DomainService.
    // It encapsulates the following ObjectContext: ChinookEntities.
    [EnableClientAccess()]
    public class ChinookDomainService : LinqToEntitiesDomainService<ChinookEntities>
    {
        /// <summary>
        /// Query method clients call by name; the returned IQueryable can still be composed further
        /// by the client before it runs.
        /// </summary>
        public IQueryable<Track> GetTracksByFirstLetter(string firstLetter)
        {
            // Both sides are lowered, so the prefix match ignores case: "b" matches names starting
            // with "B" or "b". The argument may hold more than one character, so "ba" matches only
            // names starting with those two letters.
            return ObjectContext.Tracks.Where(t => t.Name.ToLower().StartsWith(firstLetter.ToLower()));
        }

        /// <summary>
        /// Called for each entity the client submits as new.
        /// </summary>
        public void InsertTrack(Track track)
        {
            // An entity can already be tracked, for example when the context picked it up through
            // a relationship; adding it again would fail, so only its state is switched to Added.
            if (track.EntityState !=
                System.Data.EntityState.Detached)
            {
                ObjectContext.ObjectStateManager.ChangeObjectState(
                    track, System.Data.EntityState.Added);
            }
            else
            {
                // A detached track is attached and marked Added in one step.
                ObjectContext.Tracks.AddObject(track);
            }
        }

        /// <summary>
        /// Called for each entity the client submits as modified.
        /// </summary>
        public void UpdateTrack(Track currentTrack)
        {
            // Retrieve the original copy of this track from the change set.
            Track originalTrack = ChangeSet.GetOriginal(currentTrack);
            // Attaches the current values and compares them with the original from the change set,
            // so only properties that differ are marked modified and written back.
            ObjectContext.Tracks.
                AttachAsModified(currentTrack, originalTrack);
        }

        /// <summary>
        /// Called for each entity the client submits as removed.
        /// </summary>
        public void DeleteTrack(Track track)
        {
            // DeleteObject needs an entity the context already tracks, so a detached track from
            // the client is attached first in the Unchanged state.
            if ((track.EntityState ==
                System.Data.EntityState.Detached))
            {
                ObjectContext.Tracks.Attach(track);
            }
            // Marks the track Deleted, and the base class removes the row when it persists the
            // change set.
            ObjectContext.Tracks.DeleteObject(track);
        }
    }
}
