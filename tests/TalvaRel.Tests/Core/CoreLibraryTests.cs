/*
 * Unit tests for the core library, one fact per helper: settings files, date helpers, the
 * environment facade, enum descriptions, set comparison, progress maths, view-model collections,
 * command-line parsing and interface implementation built at run time. Each fact builds its own
 * inputs and checks return values or raised events. TempDir is the shared helper, and the network
 * tests also use it to get a fresh folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using TalvaRel.ComponentModel;
using Xunit;

namespace TalvaRel.Tests.Core
{
    public class CoreLibraryTests
    {
        /// <summary>
        /// Makes a new, empty folder under the system temp path; the GUID in its name keeps tests
        /// that run at the same time from sharing a folder.
        /// </summary>
        internal static DirectoryInfo TempDir()
        {
            var dir = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "talvarel-core-" + Guid.NewGuid().ToString("N")));
            dir.Create();
            return dir;
        }

        [Fact]
        public void Settings_SaveLoadSections_AndReloadOnOutsideChange()
        {
            var file = Path.Combine(TempDir().FullName, "app.settings");
            using (var settings = new Settings(file))
            {
                settings.Set("colour", "red");
                var section = new Settings.Section(settings, "Window");
                section.Set("Width", "640");
                settings.Sections.Add(section);
                settings.Save();

                // Registered after this instance's own save, because the test needs Changed to
                // come from the other instance's save below.
                var changed = new ManualResetEvent(false);
                settings.Changed += (s, e) => changed.Set();

                Thread.Sleep(1100); // a later write time than the one loaded
                using (var other = new Settings(file))
                {
                    Assert.Equal("red", other.Get("colour"));
                    Assert.Equal("640", other.Sections[0].Get("Width"));
                    other.Set("colour", "blue");
                    other.Save();
                }

                // The wait allows up to ten seconds for Changed; after it the first instance must
                // return the other instance's value without being loaded again by hand.
                Assert.True(changed.WaitOne(10000), "Changed was not raised");
                Assert.Equal("blue", settings.Get("colour"));
                // A key that was never set reads back as an empty string, not null.
                Assert.Equal(string.Empty, settings.Get("missing"));
            }
        }

        [Fact]
        public void DateTimeTools_WeeksMonthsAndWorkingDays()
        {
            var wed = new DateTime(2025, 1, 1, 13, 30, 0); // a Wednesday
            Assert.Equal(new DateTime(2025, 1, 1), DateTimeTools.GetStartOfWeek(wed)); // clamped to the month
            Assert.Equal(new DateTime(2025, 1, 31, 23, 59, 59, 999), DateTimeTools.GetLastDayOfMonth(wed));
            Assert.Equal(new DateTime(2025, 1, 6), DateTimeTools.GetFirstWorkingDay(new DateTime(2025, 1, 4)));
            Assert.Equal(5, DateTimeTools.GetWeekDaysCount(new DateTime(2025, 1, 6), new DateTime(2025, 1, 11)));
            // With one date passed in the list to leave out, the expected count drops to four.
            Assert.Equal(4, DateTimeTools.GetWeekDaysCount(new DateTime(2025, 1, 6), new DateTime(2025, 1, 10), new[] { new DateTime(2025, 1, 8) }));
            Assert.Equal(1, DateTimeTools.GetWeekNumber(wed));
            Assert.Equal(53, DateTimeTools.GetWeekNumber(new DateTime(2021, 1, 1))); // belongs to 2020's last week
            Assert.Equal(new DateTime(2025, 1, 1), wed.StartOfDay());
            // The expected 3 equals the difference in month numbers across the year boundary,
            // although the days between cover only about two months.
            Assert.Equal(3, new DateTime(2024, 11, 30).TimeSpanInMonths(new DateTime(2025, 2, 1)));
        }

        [Fact]
        public void Environment_FacadeOverSystem()
        {
            Assert.Equal(System.Environment.NewLine, Environment.NewLine);
            // Expects a Unix host, so this fact passes only off Windows, as the null drive letter
            // below also assumes.
            Assert.Equal(Environment.KnownOperatingSystem.Unix, Environment.OSType);
            Assert.Equal(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            Assert.NotNull(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86));
            Assert.Null(Environment.GetSystemDriveLetter()); // no system folder off Windows
        }

        public enum Shade
        {
            /// <summary>
            /// Only NotSet carries a description; the other members are found by name, and the
            /// Parse call below checks that a space in the text matches an underscore in the name.
            /// </summary>
            [Enums.Description("Not set")] NotSet,
            Light_Grey,
            Dark
        }

        [Fact]
        public void Enums_DescriptionsBothWays()
        {
            Assert.Equal("Not set", Enums.GetDescription(Shade.NotSet));
            Assert.Equal(Shade.NotSet, Enums.GetValue(typeof(Shade), "Not set"));
            Assert.Equal(Shade.Light_Grey, Enums.Parse(typeof(Shade), "Light Grey"));
            // ToEnumList yields one entry for each of the three members.
            Assert.Equal(3, Enums.ToEnumList(typeof(Shade)).Count);
            // Text that matches neither a description nor a member name throws ArgumentException.
            Assert.Throws<ArgumentException>(() => Enums.GetValue(typeof(Shade), "Pink"));
        }

        [Fact]
        public void SetComparison_SplitsLeftMatchedRight()
        {
            // Match pairs each left item with a right item that passes the given test, here a
            // case-insensitive compare, and leaves the rest in LeftOnly and RightOnly.
            var result = SetComparison.Of<string>(new[] { "a", "b", "c" }, new[] { "B", "c", "d" })
                .Match((l, r) => string.Equals(l, r, StringComparison.OrdinalIgnoreCase));
            Assert.Equal(new[] { "a" }, result.LeftOnly);
            Assert.Equal(new[] { "d" }, result.RightOnly);
            Assert.Equal(2, result.Matches.Count);
            // A pair keeps the right-hand element as it was given, so the matched b is reported in
            // upper case.
            Assert.Equal("B", result.Matches[0].Right);

            // UnMatch breaks up the pairs that the predicate selects and puts their left items
            // back in LeftOnly after the ones already there, giving a then c.
            result.UnMatch((l, r) => l == "c");
            Assert.Equal(new[] { "a", "c" }, result.LeftOnly);
        }

        [Fact]
        public void Progress_PercentagesAndNestedBands()
        {
            // The plain form is current over total as a percentage, so 1 of 4 gives 25, and a zero
            // total gives 0 instead of dividing by zero.
            Assert.Equal(25m, Progress.Calculate(1, 4));
            Assert.Equal(0m, Progress.Calculate(3, 0));
            // The band runs from 20 to 40, so step 3 of 4 lands at 20 + 20 × 3/4 = 35.
            Assert.Equal(35m, Progress.Calculate(20m, 40m, 3, 4));
            Assert.Equal(50m, Progress.Calculate(1, 2, 0L, 10L)); // outer step 1 of 2, inner not started
            Assert.Equal(100m, Progress.Calculate(2, 2, 5, 10)); // last outer step: empty band
        }

        /// <summary>
        /// A minimal view model whose setter raises PropertyChanged, so the collection's forwarding
        /// of item changes can be observed.
        /// </summary>
        class Item : ViewModelBase
        {
            string name;
            public string Name { get { return name; } set { name = value; OnPropertyChanged(new PropertyChangedEventArgs("Name")); } }
        }

        /// <summary>
        /// An empty subclass, used only to get an instance of the base collection.
        /// </summary>
        class Items : ViewModelCollectionBase { }

        [Fact]
        public void ViewModelCollection_RaisesListAndItemEvents()
        {
            var items = new Items();
            var list = new List<ListChangedEventArgs>();
            var itemChanges = new List<ItemChangedEventArgs>();
            items.ListChanged += (s, e) => list.Add(e);
            items.ItemChanged += (s, e) => itemChanges.Add(e);

            var first = new Item();
            items.Add(first);
            // AddRange raises one ItemAdded for each item, which is why three ItemAdded entries
            // are expected in all.
            items.AddRange(new[] { new Item(), new Item() });
            // A property change on an item in the list shows up both as a ListChanged of type
            // ItemChanged and as the collection's own ItemChanged event.
            first.Name = "x";
            items.Clear();

            Assert.Equal(new[] { ListChangedType.ItemAdded, ListChangedType.ItemAdded, ListChangedType.ItemAdded, ListChangedType.ItemChanged, ListChangedType.Reset }, list.ConvertAll(e => e.ListChangedType).ToArray());
            // The third ItemAdded carries index 2, the position of the second item added by
            // AddRange.
            Assert.Equal(2, list[2].NewIndex);
            Assert.Equal("Name", list[3].PropertyDescriptor.Name);
            Assert.Equal(0, itemChanges[0].Index);
            Assert.Equal("Name", itemChanges[0].PropertyName);
        }

        /// <summary>
        /// Switches are declared by attributes on public properties; NotASwitch has none, so it
        /// must stay unset even when it is named on the command line.
        /// </summary>
        class Options : CommandLineArguments
        {
            public enum Commands { Unknown = 0, Compile }

            public Options(params string[] args) : base(args) { }

            [CommandLineSwitch("command", "Available commands"), CommandLineAlias("cmd")]
            public Commands Command { get; set; }

            [CommandLineSwitch("OutputPath", "Output directory path"), CommandLineAlias("path")]
            public string OutputPath { get; set; }

            [CommandLineSwitch("verbose", "Talk more")]
            public bool Verbose { get; set; }

            public string NotASwitch { get; set; }
        }

        [Fact]
        public void CommandLineArguments_SwitchAliasEnumAndHelp()
        {
            // Covers both prefixes, an alias written in another case, an enum value in lower case,
            // a value with a space after the colon, a bare switch for a bool and a word with no
            // prefix, which must not cause an error.
            var options = new Options("-CMD:compile", "/path:C:\\out dir", "/verbose", "stray", "/NotASwitch:x");
            Assert.Equal(Options.Commands.Compile, options.Command);
            Assert.Equal("C:\\out dir", options.OutputPath);
            Assert.True(options.Verbose);
            Assert.Null(options.NotASwitch);
            Assert.False(options.Help);

            // Help is set by -help and by /?; no command is given, so Command keeps its zero value
            // Unknown.
            var help = new Options("-help");
            Assert.True(help.Help);
            Assert.Equal(Options.Commands.Unknown, help.Command);
            // HelpText lists each switch with its aliases and the value names of an enum switch.
            Assert.Contains("/command, /cmd", help.HelpText);
            Assert.Contains("Compile", help.HelpText);
            Assert.True(new Options("/?").Help);

            // Enum text that names no member throws ArgumentException during construction.
            Assert.Throws<ArgumentException>(() => new Options("/cmd:Link"));
        }

        [Fact]
        public void GenericTools_InterfaceImplementationAndPopulate()
        {
            // Returns a type built at run time that implements IPoint; its property stores the
            // value set, and the fact expects Distance to return 0.
            var type = GenericTools.GetInterfaceImplementation(typeof(IPoint));
            var point = (IPoint)Activator.CreateInstance(type);
            point.X = 3;
            Assert.Equal(3, point.X);
            Assert.Equal(0, point.Distance(1));

            var copy = (IPoint)Activator.CreateInstance(type);
            // Copies the IPoint property values from the second argument into the first, so the
            // copy's X becomes 3.
            Converter.PopulateEntity<IPoint>(copy, point);
            Assert.Equal(3, copy.X);
        }

        public interface IPoint
        {
            int X { get; set; }
            int Distance(int to);
        }
    }
}
