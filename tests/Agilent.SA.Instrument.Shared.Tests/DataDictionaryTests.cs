/*
 * Exercises DataDictionary, a named table of parameters and nested dictionaries that can be linked
 * to a parent. The tests cover name lookup with fallback to the parent, typed reads, saving to a
 * Hashtable with GetDataCollection, recalling with SetDataCollection, CopyTo, and preset. Saving
 * walks child dictionaries and raises Saving and Saved, recall raises Recalling and Recalled, and
 * preset raises Presetting and Presetted; the tests record the order in which these fire. The
 * helpers make saved doubles whose default is 1 and saved enums over Detector, so preset and
 * recall results can be checked against known numbers. InputSet is a small set parameter keyed by
 * signal input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Agilent.SA.Serialize;
using Agilent.SA.Types;
using Keysight.SA.AppCommon;
using Keysight.SA.Data;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    [Collection("InstrumentServices")]
    public class DataDictionaryTests
    {
        public enum Detector { Normal, Peak, Sample }

        /// <summary>
        /// Flagged SaveRecall unless flags says otherwise; a DefaultValue of 1 is what preset
        /// restores.
        /// </summary>
        private static DoubleParameter Double(string key, double value, int flags = (int)SaveRecallType.SaveRecall)
        {
            var p = new DoubleParameter { Key = key, SaveRecallType = flags, DefaultValue = 1 };
            p.Value = value;
            return p;
        }

        private static EnumParameter<Detector> Det(string key)
        {
            // Det values are saved as the enum's integer; for example, Sample is saved as 2.
            return new EnumParameter<Detector>(true) { Key = key, SaveRecallType = (int)SaveRecallType.SaveRecall };
        }

        [Fact]
        public void NamesAreFoundHereOrInTheParent()
        {
            var system = new DataDictionary("System");
            var meas = new DataDictionary("Meas") { Parent = system };
            var input = Double("Input", 1);
            system.Add("Input", input);
            meas.Add("Span", Double("Span", 2));
            // Lookups climb to the parent while SearchUpper is on, but Contains with false checks
            // only this dictionary.
            Assert.Same(input, meas["Input"]);
            Assert.True(meas.Contains("Input"));
            Assert.False(meas.Contains("Input", false));
            meas.SearchUpper = false;
            // With SearchUpper off, the indexer returns null for a name held only by the parent
            // and does not throw.
            Assert.Null(meas["Input"]);
            // Adding a name that is already present throws, and the indexer rejects a key that is
            // not a string.
            Assert.Throws<ArgumentException>(() => meas.Add("Span", 3));
            Assert.Throws<ArgumentException>(() => meas[(object)5]);
        }

        [Fact]
        public void SettingANameHeldByTheParentReplacesItThere()
        {
            var system = new DataDictionary("System");
            var meas = new DataDictionary("Meas") { Parent = system };
            system.Add("Mode", "SA");
            // Setting a name held by the parent writes the value in the parent; a name held
            // nowhere is added here.
            meas["Mode"] = "IQ";
            meas["New"] = 1;
            Assert.Equal("IQ", system["Mode"]);
            Assert.False(meas.Contains("Mode", false));
            Assert.Equal(1, meas["New"]);
        }

        [Fact]
        public void SafeGetOfAMissingKeyThrows()
        {
            var dic = new DataDictionary("Meas");
            dic.Add("Span", Double("Span", 2));
            Assert.NotNull(dic.SafeGet<IDoubleParameter>("Span"));
            Assert.Null(dic.SafeGetIfExists<IDoubleParameter>("Nothing"));
            // SafeGet throws KeyNotFoundException for a missing key and InvalidCastException for a
            // value of another type, while SafeGetIfExists returns null for a missing key.
            Assert.Throws<KeyNotFoundException>(() => dic.SafeGet<IDoubleParameter>("Nothing"));
            Assert.Throws<InvalidCastException>(() => dic.SafeGet<IIntParameter>("Span"));
        }

        [Fact]
        public void ValuesAreReadInTheTypeAsked()
        {
            var dic = new DataDictionary("Meas");
            dic.Add("Span", Double("Span", 2.5));
            dic.Add("Points", new IntParameter { Value = 1001 });
            dic.Add("Avg", new BooleanParameter { Value = true });
            dic.Add("Title", new StringParameter { Value = "Swept SA" });
            var det = Det("Det");
            det.Value = Detector.Peak;
            dic.Add("Det", det);
            Assert.Equal(2.5, dic.SafeGetValue<double>("Span"));
            Assert.Equal(1001, dic.SafeGetValue<int>("Points"));
            Assert.True(dic.SafeGetValue<bool>("Avg"));
            Assert.Equal("Swept SA", dic.SafeGetValue<string>("Title"));
            // Asked for a string, an enum gives its member name; asked for the enum type, it gives
            // the member. A missing key yields the type's default, for example 0 for int.
            Assert.Equal("Peak", dic.SafeGetValue<string>("Det"));
            Assert.Equal(Detector.Peak, dic.SafeGetValue<Detector>("Det"));
            Assert.Equal(0, dic.SafeGetValue<int>("Nothing"));
        }

        [Fact]
        public void ListsAndArraysAreReadAsLists()
        {
            var dic = new DataDictionary("Meas");
            var trace = new SAListParameter<double>();
            trace.Value = new SAListValue<double>(new[] { 1.0, 2.0 });
            dic.Add("Trace", trace);
            var dets = new SAListParameter<Detector>();
            dets.Value = new SAListValue<Detector>(new[] { Detector.Sample, Detector.Normal });
            dic.Add("Dets", dets);
            var limits = new DoubleParameterArray { Key = "Limits", DefaultValue = -10 };
            limits.Size = 2;
            dic.Add("Limits", limits);
            var modes = new EnumParameterArray<Detector> { Key = "Modes" };
            modes.Size = 1;
            dic.Add("Modes", modes);
            // List parameters and parameter arrays both read as List<T>, and enum elements become
            // names when List<string> is asked for. An array gives one entry per element at its
            // default: Size 2 with default -10 gives two -10s.
            Assert.Equal(new List<double> { 1, 2 }, dic.SafeGetValue<List<double>>("Trace"));
            Assert.Equal(new List<string> { "Sample", "Normal" }, dic.SafeGetValue<List<string>>("Dets"));
            Assert.Equal(new List<double> { -10, -10 }, dic.SafeGetValue<List<double>>("Limits"));
            Assert.Equal(new List<string> { "Normal" }, dic.SafeGetValue<List<string>>("Modes"));
        }

        [Fact]
        public void SavingCollectsTheFlaggedValuesWithChildrenAndRaisesEvents()
        {
            var meas = new DataDictionary("Meas");
            var marker = new DataDictionary("Marker");
            meas.Add("Marker", marker);
            meas.Add("Span", Double("Span", 2));
            meas.Add("Temp", Double("Temp", 3, (int)SaveRecallType.None));
            var det = Det("Det");
            det.Value = Detector.Sample;
            meas.Add("Det", det);
            marker.Add("MkrX", Double("MkrX", 5));
            var limits = new IntParameterArray { Key = "Limits", SaveRecallType = (int)SaveRecallType.SaveRecall, DefaultValue = 4 };
            limits.Size = 2;
            meas.Add("Limits", limits);
            var events = new List<string>();
            meas.Saving += (s, e) => events.Add("saving " + (int)((SaveRecallTypeArgs)e).SaveRecallType);
            marker.Saved += (s, e) => events.Add("marker saved");

            // Only SaveRecall-flagged objects are saved, so Temp, flagged None, is left out; the
            // child Marker becomes a nested Hashtable.
            Hashtable table = meas.GetDataCollection((int)SaveRecallType.SaveRecall);

            Assert.Equal(2.0, table["Span"]);
            Assert.False(table.ContainsKey("Temp"));
            // Sample is the third member, so it is saved as 2. An array is saved as object[] of
            // its element values, here two elements at the default of 4.
            Assert.Equal(2, table["Det"]);
            Assert.Equal(new object[] { 4, 4 }, (object[])table["Limits"]);
            Assert.Equal(5.0, ((Hashtable)table["Marker"])["MkrX"]);
            // Saving fires on the parent, with the flags as its argument, before the child raises
            // Saved.
            Assert.Equal(new[] { "saving 1", "marker saved" }, events);
        }

        [Fact]
        public void ListsAreSavedAsColumnsOrArraysAndRecalled()
        {
            var dic = new DataDictionary("Meas");
            var trace = new SAListParameter<double> { Key = "Trace" };
            trace.Value = new SAListValue<double>(new double[2500]);
            var dets = new SAListParameter<Detector> { Key = "Dets" };
            dets.Value = new SAListValue<Detector>(new[] { Detector.Peak });
            dic.Add("Trace", trace);
            dic.Add("Dets", dets);
            Hashtable table = dic.GetDataCollection((int)SaveRecallType.SaveRecall);
            double[][] columns = (double[][])table["Trace"];
            // A double list longer than one column is split into columns of at most 999 values, so
            // 2500 values give 999, 999 and 502. An enum list is saved as an int[] of ordinals, so
            // Peak gives 1.
            Assert.Equal(new[] { 999, 999, 502 }, Array.ConvertAll(columns, c => c.Length));
            Assert.Equal(new[] { 1 }, (int[])table["Dets"]);

            // Index 501 of the third column is element 2 × 999 + 501 = 2499, which shows that
            // recall joins the columns back in order.
            columns[2][501] = 7;
            // The recalled enum list has two entries where one was saved, so recall takes the
            // length from the table.
            table["Dets"] = new[] { 2, 0 };
            dic.SetDataCollection(table);
            Assert.Equal(2500, trace.Value.Length);
            Assert.Equal(7.0, trace.Value[2499]);
            Assert.Equal(new[] { Detector.Sample, Detector.Normal }, (Detector[])dets.Value.ToArray());
        }

        [Fact]
        public void RecallConvertsOldKeysEnumsAndRaisesEvents()
        {
            // KeyConversionTable maps a saved key to its current name, so a value stored under
            // OldSpan reaches Span.
            var meas = new DataDictionary("Meas") { KeyConversionTable = new Dictionary<string, string> { { "OldSpan", "Span" } } };
            var span = Double("Span", 2);
            var det = Det("Det");
            // Sample is disabled before the recall, and recalling it enables it again.
            det.GetEnumMemberInfo(Detector.Sample).Enabled = false;
            meas.Add("Span", span);
            meas.Add("Det", det);
            var events = new List<string>();
            // Recalling receives the incoming table, here with 2 entries, and Recalled follows it.
            meas.Recalling += (s, e) => events.Add("recalling " + ((SaveRecallValuesTableArgs)e).Table.Count);
            meas.Recalled += (s, e) => events.Add("recalled");

            meas.SetDataCollection(new Hashtable { { "OldSpan", 9.0 }, { "Det", 2 } });

            Assert.Equal(9.0, span.Value);
            Assert.Equal(Detector.Sample, det.Value);
            Assert.True(det.GetEnumMemberInfo(Detector.Sample).Enabled);
            Assert.Equal(new[] { "recalling 2", "recalled" }, events);
        }

        [Fact]
        public void ABadValueIsSkippedAndTheRestRecalled()
        {
            var meas = new DataDictionary("Meas");
            var span = Double("Span", 2);
            var points = new IntParameter { Key = "Points" };
            meas.Add("Span", span);
            meas.Add("Points", points);
            // Span cannot take a string, so it keeps 2, while Points still receives 401: one
            // failing value does not stop the rest of the recall.
            meas.SetDataCollection(new Hashtable { { "Span", "wide" }, { "Points", 401 } });
            Assert.Equal(2.0, span.Value);
            Assert.Equal(401, points.Value);
        }

        [Fact]
        public void CopyToGivesTheTargetsMatchingParametersTheValues()
        {
            var source = new DataDictionary("Meas");
            var det = Det("Det");
            det.Value = Detector.Peak;
            source.Add("Span", Double("Span", 5));
            source.Add("Det", det);
            var target = new DataDictionary("Copy");
            var span = Double("Span", 2);
            var copied = Det("Det");
            target.Add("Span", span);
            target.Add("Det", copied);

            source.CopyTo(target);

            Assert.Equal(5.0, span.Value);
            Assert.Equal(Detector.Peak, copied.Value);
        }

        [Fact]
        public void NonClippingKeysTakeValuesBeyondTheLimits()
        {
            var meas = new DataDictionary("Meas");
            var span = Double("Span", 2);
            span.MaxValue = 10;
            var stop = Double("Stop", 2);
            stop.MaxValue = 10;
            meas.Add("Span", span);
            meas.Add("Stop", stop);
            // Keys in NonClippingList skip the MaxValue clip on recall, so Span takes 50 past its
            // maximum of 10, while Stop is clipped to 10.
            meas.NonClippingList.Add("Span");
            meas.SetDataCollection(new Hashtable { { "Span", 50.0 }, { "Stop", 50.0 } });
            Assert.Equal(50.0, span.Value);
            Assert.Equal(10.0, stop.Value);
        }

        [Fact]
        public void AnOldSetOfValuesIsRecalledAsItsMicrowaveValue()
        {
            var meas = new DataDictionary("Meas");
            var center = Double("Center", 2);
            var start = Double("Start", 2);
            meas.Add("Center", center);
            meas.Add("Start", start);
            // Two older save forms of a per-input frequency: an array of SaveRecallEntry and an
            // array of pairs. Center takes the MW entry, 3e9, and not the RF 1e9; Start, given one
            // pair, takes its 4e9.
            meas.SetDataCollection(new Hashtable
            {
                { "Center", new object[] { new FrequencySetParameter.SaveRecallEntry(SignalInput.RF, 1e9), new FrequencySetParameter.SaveRecallEntry(SignalInput.MW, 3e9) } },
                { "Start", new object[] { new object[] { 0, 4e9 } } },
            });
            Assert.Equal(3e9, center.Value);
            Assert.Equal(4e9, start.Value);
        }

        [Fact]
        public void ASetParameterSavesAndRecallsEachMember()
        {
            var meas = new DataDictionary("Meas");
            // A set parameter is saved as GetDataValues returns it, Rf then Iq, and recalled
            // through SetDataValues.
            var center = new InputSet { Key = "Center", SaveRecallType = (int)SaveRecallType.SaveRecall };
            center.Rf.Value = 1e9;
            meas.Add("Center", center);
            Hashtable table = meas.GetDataCollection((int)SaveRecallType.SaveRecall);
            Assert.Equal(new object[] { 1e9, 0.0 }, (object[])table["Center"]);

            meas.SetDataCollection(new Hashtable { { "Center", new object[] { 2e9, 3e6 } } });
            Assert.Equal(2e9, center.Rf.Value);
            Assert.Equal(3e6, center.Iq.Value);
            // Preset reaches each member and restores its own default of 5.
            meas.PresetDataObjects(SaveRecallType.SaveRecall);
            Assert.Equal(5.0, center.Rf.Value);
            Assert.Equal(5.0, center.Iq.Value);
        }

        [Fact]
        public void PresetRestoresTheFlaggedObjectsOfAllChildrenAndRaisesEvents()
        {
            var meas = new DataDictionary("Meas");
            var marker = new DataDictionary("Marker");
            meas.Add("Marker", marker);
            var span = Double("Span", 2);
            var temp = Double("Temp", 3, (int)SaveRecallType.None);
            var mkr = Double("MkrX", 5);
            var limits = new BooleanParameterArray { Key = "On", SaveRecallType = (int)SaveRecallType.SaveRecall };
            limits.Size = 1;
            limits[0].Value = true;
            meas.Add("Span", span);
            meas.Add("Temp", temp);
            meas.Add("On", limits);
            marker.Add("MkrX", mkr);
            var events = new List<string>();
            meas.Presetting += (s, e) => events.Add("presetting");
            marker.Presetted += (s, e) => events.Add("marker presetted");

            // Preset restores every SaveRecall-flagged object in this dictionary and its children:
            // Span and MkrX return to 1 and the array element to false, while Temp, flagged None,
            // keeps 3.
            meas.PresetDataObjects(SaveRecallType.SaveRecall);

            Assert.Equal(1.0, span.Value);
            Assert.Equal(3.0, temp.Value);
            Assert.Equal(1.0, mkr.Value);
            Assert.False(limits[0].Value);
            // Presetting fires on the parent before the child raises Presetted.
            Assert.Equal(new[] { "presetting", "marker presetted" }, events);
        }

        /// <summary>
        /// A frequency kept per signal input, as the instrument's set parameters keep it.
        /// </summary>
        private class InputSet : DoubleParameter, ISetParameter
        {
            /// <summary>
            /// One value per signal input; each member presets to 5.
            /// </summary>
            public readonly DoubleParameter Rf = new DoubleParameter { DefaultValue = 5 };
            public readonly DoubleParameter Iq = new DoubleParameter { DefaultValue = 5 };

            public IParameter GetParameter(object key)
            {
                // Any key other than RF maps to Iq.
                return (SignalInput)key == SignalInput.RF ? Rf : Iq;
            }

            public ICollection GetKeys()
            {
                return new[] { SignalInput.RF, SignalInput.IQ };
            }

            public object[] GetDataValues()
            {
                return new object[] { Rf.Value, Iq.Value };
            }

            public void SetDataValues(object values)
            {
                Rf.Value = (double)((object[])values)[0];
                Iq.Value = (double)((object[])values)[1];
            }

            /// <summary>
            /// CreateScpi and CreateClone throw NotSupportedException; the other members return Rf
            /// or RF, or do nothing.
            /// </summary>
            public void CreateScpi(ScpiExtender scpiExtender) { throw new NotSupportedException(); }
            public ISetParameter CreateClone() { throw new NotSupportedException(); }
            public IParameter GetParameter() { return Rf; }
            public IParameter GetDefaultParameter() { return Rf; }
            public object GetDefaultKey() { return SignalInput.RF; }
            public void DisableSaveRecall() { SaveRecallType = 0; }
            public void RemoveFromScpiTable(Hashtable scpiTable) { }
            public void Refresh() { }
        }
    }
}
