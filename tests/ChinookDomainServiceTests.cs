/*
 * Tests ChinookDomainService against a fresh database for each test. The constructor creates a new
 * temporary directory, sets it as DataDirectory, runs Chinook.sql and seeds three tracks. Tests
 * submit one-entry change sets as a client would. They then read results back with raw store SQL
 * through a new context, so they see what was saved rather than cached entities.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.ServiceModel.DomainServices.Server;
using HelloRIA.Web;
using Xunit;

namespace Tests
{
    // Each test: a fresh database with the tracks 1 Apple, 2 apricot, 3 Banana.
    public class ChinookDomainServiceTests
    {
        public ChinookDomainServiceTests()
        {
            string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(directory);
            AppDomain.CurrentDomain.SetData("DataDirectory", directory);
            Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Chinook.sql")));
            string[] names = { "Apple", "apricot", "Banana" };
            for (int i = 0; i < names.Length; i++)
            {
                // ExecuteStoreCommand turns the {0}…{4} placeholders into parameters. The tracks
                // get ids 1 to 3.
                Execute("INSERT INTO Track (TrackId, Name, MediaTypeId, Milliseconds, UnitPrice) VALUES ({0}, {1}, {2}, {3}, {4})",
                    i + 1, names[i], 1, 1000, 0.99m);
            }
        }

        private static void Execute(string sql, params object[] values)
        {
            new ChinookEntities().ExecuteStoreCommand(sql, values);
        }

        private static T Query<T>(string sql, params object[] values)
        {
            // FirstOrDefault gives default(T) when no row comes back, e.g. null for a string.
            return new ChinookEntities().ExecuteStoreQuery<T>(sql, values).FirstOrDefault();
        }

        private static void Submit(DomainOperation operation, Track track, Track original = null)
        {
            new ChinookDomainService().Submit(new ChangeSet(new[] { new ChangeSetEntry(track, original, operation) }));
        }

        [Fact]
        public void GetTracksByFirstLetterIgnoresCase()
        {
            // "A" must match "Apple" and lowercase "apricot" but not "Banana". Sorting keeps the
            // check independent of the order the service returns.
            Assert.Equal(new[] { "Apple", "apricot" }, new ChinookDomainService().GetTracksByFirstLetter("A").Select(t => t.Name).OrderBy(n => n));
        }

        [Fact]
        public void InsertTrackSavesTheTrack()
        {
            Submit(DomainOperation.Insert, Track.CreateTrack(4, "Cherry", 2, 4000, 1.49m));
            Assert.Equal("Cherry|1.49", Query<string>("SELECT Name || '|' || UnitPrice FROM Track WHERE TrackId = {0}", 4));
        }

        [Fact]
        public void UpdateTrackWritesOnlyTheChangedColumns()
        {
            // Milliseconds is changed in the store behind the service's back. Current and original
            // both carry 1000, so an update writing every column would reset it, and "1234" would
            // fail.
            Execute("UPDATE Track SET Milliseconds = {0} WHERE TrackId = {1}", 1234, 1);
            Submit(DomainOperation.Update, Track.CreateTrack(1, "Avocado", 1, 1000, 0.99m), Track.CreateTrack(1, "Apple", 1, 1000, 0.99m));
            Assert.Equal("Avocado|1234", Query<string>("SELECT Name || '|' || Milliseconds FROM Track WHERE TrackId = {0}", 1));
        }

        [Fact]
        public void DeleteTrackRemovesTheTrack()
        {
            // Delete passes no original; only the key and entity are needed here.
            Submit(DomainOperation.Delete, Track.CreateTrack(2, "apricot", 1, 1000, 0.99m));
            Assert.Equal("1,3", Query<string>("SELECT group_concat(TrackId) FROM Track"));
        }

        [Fact]
        public void InsertWithoutNameFailsAndSavesNothing()
        {
            // Name is left null, so SaveChanges is expected to throw UpdateException. The count
            // staying at 3 shows nothing was written.
            Track unnamed = new Track { TrackId = 5, MediaTypeId = 1, Milliseconds = 1000, UnitPrice = 0.99m };
            Assert.Throws<UpdateException>(() => Submit(DomainOperation.Insert, unnamed));
            Assert.Equal(3, Query<int>("SELECT COUNT(*) FROM Track"));
        }
    }
}
