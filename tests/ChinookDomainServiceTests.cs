using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.ServiceModel.DomainServices.Server;
using HelloRIA.Web;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test runs on a fresh database made from App_Data/Chinook.sql, with the tracks Apple, apricot and Banana.
    /// </summary>
    public class ChinookDomainServiceTests
    {
        private readonly string database;

        public ChinookDomainServiceTests()
        {
            string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(directory);
            AppDomain.CurrentDomain.SetData("DataDirectory", directory);
            database = "data source=" + directory + "Chinook.db";
            Query(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Chinook.sql")));
            string[] names = { "Apple", "apricot", "Banana" };
            for (int i = 0; i < names.Length; i++)
            {
                Query("INSERT INTO Track (TrackId, Name, MediaTypeId, Milliseconds, UnitPrice) VALUES (@p0, @p1, 1, 1000, 0.99)", i + 1, names[i]);
            }
        }

        private object Query(string sql, params object[] values)
        {
            using (SQLiteConnection connection = new SQLiteConnection(database))
            {
                connection.Open();
                SQLiteCommand command = new SQLiteCommand(sql, connection);
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                return command.ExecuteScalar();
            }
        }

        private static void Submit(params ChangeSetEntry[] entries)
        {
            new ChinookDomainService().Submit(new ChangeSet(entries));
        }

        [Fact]
        public void GetTracksByFirstLetterIgnoresCase()
        {
            string[] names = new ChinookDomainService().GetTracksByFirstLetter("A").Select(t => t.Name).ToArray();
            Assert.Equal(new[] { "Apple", "apricot" }, names.OrderBy(n => n, StringComparer.Ordinal));
        }

        [Fact]
        public void InsertTrackSavesTheTrack()
        {
            Track track = Track.CreateTrack(4, "Cherry", 2, 4000, 1.49m);
            track.Composer = "Bach";
            Submit(new ChangeSetEntry(track, null, DomainOperation.Insert));
            Assert.Equal("Cherry|Bach|1.49", Query("SELECT Name || '|' || Composer || '|' || UnitPrice FROM Track WHERE TrackId = @p0", 4));
        }

        [Fact]
        public void UpdateTrackWritesOnlyTheChangedColumns()
        {
            Track original = Track.CreateTrack(1, "Apple", 1, 1000, 0.99m);
            Track current = Track.CreateTrack(1, "Avocado", 1, 1000, 0.99m);
            Query("UPDATE Track SET Milliseconds = @p0 WHERE TrackId = @p1", 1234, 1);
            Submit(new ChangeSetEntry(current, original, DomainOperation.Update));
            Assert.Equal("Avocado|1234", Query("SELECT Name || '|' || Milliseconds FROM Track WHERE TrackId = @p0", 1));
        }

        [Fact]
        public void DeleteTrackRemovesTheTrack()
        {
            Submit(new ChangeSetEntry(Track.CreateTrack(2, "apricot", 1, 1000, 0.99m), null, DomainOperation.Delete));
            Assert.Equal("1,3", Query("SELECT group_concat(TrackId) FROM Track"));
        }

        [Fact]
        public void InsertWithoutNameFailsAndSavesNothing()
        {
            Track valid = Track.CreateTrack(4, "Cherry", 2, 4000, 1.49m);
            Track unnamed = new Track { TrackId = 5, MediaTypeId = 1, Milliseconds = 1000, UnitPrice = 0.99m };
            Assert.Throws<UpdateException>(() => Submit(
                new ChangeSetEntry(valid, null, DomainOperation.Insert), new ChangeSetEntry(unnamed, null, DomainOperation.Insert)));
            Assert.Equal(3L, Query("SELECT COUNT(*) FROM Track"));
        }
    }
}
