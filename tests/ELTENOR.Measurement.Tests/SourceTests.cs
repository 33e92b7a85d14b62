/*
 * Replays recorded files and a virtual slot switch, and checks the points and actions they emit.
 * FilePlatformTests writes CSV, BioWare, AccuSway and .asc files into a temp folder and loads each
 * through FilePlatform with its handlers already attached. It compares the emitted points,
 * frequency, body mass and start and stop times with the file. VirtualPlatformTests feeds points
 * into a ShimPlatform and checks how VirtualPlatform splits and rebases them per slot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ELTENOR.ImportExport;
using ELTENOR.Model;
using ELTENOR.Sample;
using Xunit;

namespace ELTENOR.Measurement.Tests
{
    public class FilePlatformTests : IDisposable
    {
        readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "measurement-" + Guid.NewGuid().ToString("N"))).FullName;
        readonly List<DataPoint> _points = new List<DataPoint>();
        readonly List<string> _actions = new List<string>();

        public void Dispose() => Directory.Delete(_dir, true);

        /// <summary>
        /// The handlers are attached before Load because the replay emits its points and actions
        /// during that call.
        /// </summary>
        FilePlatform Load(string file)
        {
            var platform = new FilePlatform();
            platform.PointsReceived += (s, e) => _points.AddRange(e.DataPoints);
            platform.SamplingAction += (s, e) => _actions.Add(e.Action.Name + "@" + e.Action.Time);
            Assert.True(platform.Load(file, true));
            return platform;
        }

        [Fact]
        public void Load_ReplaysAnExportedCsvRecording()
        {
            var file = Path.Combine(_dir, "rec.csv");
            // 50 samples at 100 Hz have left 300 + i and right 400 - i, so every total is 700 and
            // the last time is 0.49.
            var samples = Enumerable.Range(0, 50).Select(i => new SamplePoint(i / 100.0, 300 + i, 400 - i)).ToList();
            CsvDataWriter.Export(file, samples, new RecordingMetadata { SamplingFrequency = 100, BodyMass = 70 });

            using (var platform = Load(file))
            {
                Assert.Equal("CSV file rec.csv", platform.PlatformTitle);
                Assert.Equal(100, platform.SamplingFrequency);
                Assert.Equal(70, platform.BodyMass);
                Assert.Equal(samples.Select(s => s.Time), _points.Select(p => p.Time));
                Assert.Equal(samples.Select(s => s.ForceRight.Fz), _points.Select(p => p.ZRight));
                Assert.Equal(700, _points[0].Z);
                Assert.Equal(50, platform.Points.Count);
                Assert.Equal(new[] { "Started@0", "Stopped@0.49" }, _actions);
            }
        }

        /// <summary>
        /// BioWare gives no body mass, which reads back as -1. The AccuSway header carries 70.5,
        /// and both files give a rate of 100.
        /// </summary>
        [Theory]
        [InlineData("BioWare Version 5\nRate (Hz):\t100\nabs time (s)\tFz\ns\tN\n", "BioWare", -1)]
        [InlineData("AccuSway\nSubject\n1\n\nSampling rate@100\n70.5\n\n\nTime\tFz\n", "Accusway", 70.5)]
        public void Load_ReplaysTheTotalForceOfBioWareAndAccuswayFiles(string header, string type, double bodyMass)
        {
            var file = Path.Combine(_dir, "rec.txt");
            File.WriteAllText(file, header + "0.00\t800\n0.01\t810\n0.02\t820\n");

            using (var platform = Load(file))
            {
                Assert.Contains("Type=" + type, platform.FileInfo);
                Assert.Equal(100, platform.SamplingFrequency);
                Assert.Equal(bodyMass, platform.BodyMass);
                // These files hold only the total Fz, which is halved onto the left, so 800 gives
                // a ZLeft of 400.
                Assert.Equal(new[] { 800.0, 810, 820 }, _points.Select(p => p.Z));
                Assert.Equal(new[] { 400.0, 405, 410 }, _points.Select(p => p.ZLeft));
                Assert.Equal(new[] { "Started@0", "Stopped@0.02" }, _actions);
            }
        }

        [Fact]
        public void Load_ReplaysTheHorizontalForcesOfAnAccuswayFileAsHorizontal()
        {
            var file = Path.Combine(_dir, "sway.txt");
            // Fx and Fy reach the left side whole while Fz is halved: Fz 800 gives ZLeft 400, but
            // Fx 5 stays 5.
            File.WriteAllText(file, "AccuSway\nSubject\n1\n\nSampling rate@100\n70.5\n\n\nTime\tFx\tFy\tFz\n0.00\t5\t-3\t800\n0.01\t6\t-2\t810\n");

            using (Load(file))
            {
                Assert.Equal(new[] { 400.0, 405 }, _points.Select(p => p.ZLeft));
                Assert.Equal(new[] { 5.0, 6 }, _points.Select(p => p.XLeft));
                Assert.Equal(new[] { -3.0, -2 }, _points.Select(p => p.YLeft));
            }
        }

        [Fact]
        public void Load_ReplaysTheLeftAndRightForcesOfAnAscFileAt200Hz()
        {
            var file = Path.Combine(_dir, "rec.asc");
            // The third and fourth columns are the left and right Fz. Times come from a fixed 200
            // Hz, 0.005 s apart: 0, 0.005, 0.01.
            File.WriteAllText(file, "1,2,300,500,0,0,0\n1,2,310,490,0,0,0\n1,2,320,480,0,0,0\n");

            using (var platform = Load(file))
            {
                Assert.Equal(200, platform.SamplingFrequency);
                Assert.Equal(new[] { 0, 0.005, 0.01 }, _points.Select(p => p.Time));
                Assert.Equal(new[] { 300.0, 310, 320 }, _points.Select(p => p.ZLeft));
                Assert.Equal(new[] { 500.0, 490, 480 }, _points.Select(p => p.ZRight));
                Assert.Equal(RecordingType.Dual, platform.Platforms[0].PlatformType);
            }
        }
    }

    public class VirtualPlatformTests
    {
        [Fact]
        public void VirtualPlatform_GivesEachSlotItsOwnRebasedStream()
        {
            var shim = new ShimPlatform("Shim") { SamplingFrequency = 4 };
            using (var platform = new VirtualPlatform(shim, "Shared", false, true, 2, 0, null))
            {
                var log = new List<string>();
                platform.SamplingAction += (s, e) => log.Add($"{e.PlatformIdx}{e.Action.Name}@{e.Action.Time}");
                platform.PointsReceived += (s, e) => log.Add($"{e.PlatformIdx}:{string.Join(",", e.DataPoints.Select(p => p.Time))}");
                // Points carry the shim's own times, and each slot's stream is rebased to start at
                // 0.
                void Points(params double[] times) => shim.AddPoints(0, times.Select(t => new DataPoint(t, 800)).ToList());

                platform.StartRecording();
                Points(5, 5.25);
                // Switching slots pauses the active one at its last time, 0.25, and starts slot 1
                // from 0.
                platform.VirtualIndex = 1;
                Points(6, 6.25);
                // Slot 0 resumes one period after its last time, 0.25 + 1/4 s = 0.5, so the point
                // at 7 comes out at 0.5.
                platform.VirtualIndex = 0;
                Points(7);

                Assert.Equal(new[] { "0Started@0", "0:0,0.25", "0Paused@0.25", "1Started@0", "1:0,0.25", "1Paused@0.25", "0Unpaused@0.5", "0:0.5" }, log);
            }
        }
    }
}
