/*
 * Checks that JsonConfigHelp round-trips the recent-files list through a JSON file, and that it
 * reports failure for a missing or damaged file. Each test uses its own folder under the temp
 * path, named by a new GUID, so runs never read one another's lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PDFConverter.Helper;
using PDFConverter.Models;
using Xunit;

namespace PDFConverter.Tests
{
    // The editor's recent-files list as its home page saves and reloads it (RecentlyOpenedFile.json).
    public class RecentFilesTests
    {
        [Fact]
        public void RecentListSurvivesARestartInItsOrder()
        {
            // The folder is not created beforehand, so the save has to make it for the load below
            // to succeed.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "RecentlyOpenedFile.json");
            var saved = new List<RecentOpenedFileModel>
            {
                new RecentOpenedFileModel { Describe = "newest", FullPath = "/docs/newest.pdf", DocumentCover = "/c/newest.jpg", OpenTime = new DateTime(2026, 1, 2) },
                new RecentOpenedFileModel { Describe = "older", FullPath = "/docs/older.pdf", DocumentCover = "/c/older.jpg", OpenTime = new DateTime(2026, 1, 1) },
            };
            Assert.True(JsonConfigHelp.SaveConfig(saved, path));

            var loaded = new List<RecentOpenedFileModel>();
            // The list is passed by ref so that LoadConfig can replace it.
            Assert.True(JsonConfigHelp.LoadConfig(ref loaded, path));

            // The saved order is kept as written and is not re-sorted by OpenTime.
            Assert.Equal(new[] { "/docs/newest.pdf", "/docs/older.pdf" }, loaded.ConvertAll(x => x.FullPath));
            Assert.Equal("older", loaded[1].Describe);
            Assert.Equal(new DateTime(2026, 1, 2), loaded[0].OpenTime);
            // IsOpenFileItem was never set on the saved items and comes back false.
            Assert.False(loaded[0].IsOpenFileItem);
        }

        [Fact]
        public void DamagedOrMissingListLeavesTheListEmpty()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var damaged = Path.Combine(dir, "RecentlyOpenedFile.json");
            // The JSON is cut off mid-value, so it cannot be parsed.
            File.WriteAllText(damaged, "[{\"FullPath\": ");

            var list = new List<RecentOpenedFileModel>();
            Assert.False(JsonConfigHelp.LoadConfig(ref list, damaged));
            Assert.False(JsonConfigHelp.LoadConfig(ref list, Path.Combine(dir, "none.json")));
            // Neither failed load puts anything into the list that was passed in.
            Assert.Empty(list);
        }
    }
}
