/*
 * Command-line host that lists, inserts, renames and deletes Chinook tracks through
 * ChinookDomainService. The first argument picks the verb, and the remaining arguments are its
 * values. Changes go to Submit as a one-entry ChangeSet, the way a client's submit arrives.
 * Entities come from Load in a separate non-tracking context, so they reach the service detached.
 * The exit code is 0 on success and 1 on any exception.
 */
using System;
using System.Data.Objects;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel.DomainServices.Server;
using HelloRIA.Web;

namespace HelloRIA.Example
{
    // The host's part: one ChinookDomainService per request, handed tracks as a client sends them (detached).
    public static class Program
    {
        public static int Main(string[] args)
        {
            // As ASP.NET does, |DataDirectory| is the web application's App_Data.
            AppDomain.CurrentDomain.SetData("DataDirectory", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../App_Data/"));
            try
            {
                // With no arguments, args[0] throws and the process exits with 1. An unknown verb
                // matches no case and still returns 0.
                switch (args[0])
                {
                    case "tracks":
                        foreach (Track t in new ChinookDomainService().GetTracksByFirstLetter(args[1]))
                        {
                            Console.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}", t.TrackId, t.Name, t.Composer, t.Milliseconds, t.UnitPrice);
                        }
                        break;
                    case "add":
                        // The price is parsed with the invariant culture, so "0.99" reads the same
                        // under any locale.
                        Track track = Track.CreateTrack(int.Parse(args[1]), args[2], int.Parse(args[3]), int.Parse(args[4]),
                            decimal.Parse(args[5], CultureInfo.InvariantCulture));
                        track.Composer = args.Length > 6 ? args[6] : null;
                        Submit(track, null, DomainOperation.Insert);
                        break;
                    case "rename":
                        Track renamed = Load(int.Parse(args[1]));
                        renamed.Name = args[2];
                        // The original is a second, independent load that still holds the stored
                        // values. Only Name differs between it and renamed, e.g. "rename 1
                        // Avocado".
                        Submit(renamed, Load(renamed.TrackId), DomainOperation.Update);
                        break;
                    case "delete":
                        Submit(Load(int.Parse(args[1])), null, DomainOperation.Delete);
                        break;
                }
                return 0;
            }
            catch (Exception e)
            {
                // GetBaseException unwraps nested exceptions, so the innermost cause's message is
                // printed.
                Console.Error.WriteLine(e.GetBaseException().Message);
                return 1;
            }
        }

        static Track Load(int trackId)
        {
            ChinookEntities context = new ChinookEntities();
            // NoTracking leaves the returned track unattached to this context. Entity Framework
            // refuses to attach an entity that another context still tracks.
            context.Tracks.MergeOption = MergeOption.NoTracking;
            return context.Tracks.Single(t => t.TrackId == trackId);
        }

        static void Submit(Track track, Track original, DomainOperation operation)
        {
            new ChinookDomainService().Submit(new ChangeSet(new[] { new ChangeSetEntry(track, original, operation) }));
        }
    }
}
