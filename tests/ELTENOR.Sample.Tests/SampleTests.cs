/*
 * Checks SamplePoint arithmetic and side splitting, SampleList lookup by time and slicing, and the
 * frequency and time-lookup extensions. MakeList builds points at i * step with left i and right
 * 2i. Full adds force components and aux forces so that sums and differences cover every part.
 */
using System;
using System.Linq;
using ELTENOR.Sample;
using Xunit;

namespace ELTENOR.Sample.Tests
{
    public class SampleTests
    {
        private static SampleList<SamplePoint> MakeList(int count, double step)
        {
            return new SampleList<SamplePoint>(Enumerable.Range(0, count).Select(i => new SamplePoint(i * step, i, 2 * i)));
        }

        private static SamplePoint Full(double time, double left, double right)
        {
            return new SamplePoint(time, left, right, cmptsLeft: new ForceComponents(1.5, 1, 1, 1), cmptsRight: new ForceComponents(1, 1, 1, 1))
            {
                ForceAuxA = new Force { Fz = 2 },
                ForceAuxB = new Force { Fz = 3 },
            };
        }

        [Fact]
        public void SamplePoint_AddSubtractAndSplit()
        {
            var a = Full(0.1, 10, 20);
            var b = Full(0.2, 1, 2);
            // Every part adds: components 1.5 + 1.5 = 3, aux 2 + 2 = 4, and sides 10 + 1 and 20 +
            // 2. The sum carries b's time, 0.2.
            var sum = a + b;
            Assert.Equal(3, sum.ComponentsLeft.Fz1);
            Assert.Equal(4, sum.ForceAuxA.Fz);
            Assert.Equal(0.2, sum.Time);
            Assert.Equal(11, sum.ForceLeft.Fz);
            Assert.Equal(22, sum.ForceRight.Fz);
            var diff = a - b;
            Assert.Equal(9, diff.ForceLeft.Fz);
            Assert.Equal(18, diff.ForceRight.Fz);

            // A single force is split in half, 100 into 50 and 50, as two objects, so changing one
            // side leaves the other unchanged.
            var split = new SamplePoint(1.0, new Force { Fz = 100 });
            Assert.Equal(50, split.ForceLeft.Fz);
            Assert.Equal(50, split.ForceRight.Fz);
            Assert.NotSame(split.ForceLeft, split.ForceRight);

            split.ForceLeft.Fz = 30;
            split.SwapLeftRight();
            Assert.Equal(50, split.ForceLeft.Fz);
            Assert.Equal(30, split.ForceRight.Fz);
        }

        [Fact]
        public void SampleList_IndexByTime_AndSlice()
        {
            var list = MakeList(10, 0.01);
            Assert.Equal(3, list.IndexByTime(0.03));
            // A time between samples gives the next index, so 0.035 gives 4. A time past the end
            // gives Count, and one before the start gives 0.
            Assert.Equal(4, list.IndexByTime(0.035));
            Assert.Equal(10, list.IndexByTime(5.0));
            Assert.Equal(0, list.IndexByTime(-1.0));

            // The slice shares its items with the list but not its length: removing from the slice
            // leaves the list at 10.
            ISampleList<SamplePoint> slice = list.Slice(2, 3);
            Assert.Equal(3, slice.Count);
            Assert.Same(list[2], slice[0]);
            // 8 + 5 runs past the 10 items, so this slice is refused.
            Assert.Throws<ArgumentException>(() => list.Slice(8, 5));

            slice.RemoveRange(0, 2);
            Assert.Single(slice);
            Assert.Equal(10, list.Count);
        }

        [Fact]
        public void SampleExtensions_FrequencyAndAtTime()
        {
            var list = MakeList(100, 0.001);
            // 100 points 0.001 s apart give 1000 Hz, and an empty list gives 0.
            Assert.Equal(1000, list.CalculateSamplingFrequency());
            Assert.Equal(0, new SampleList<SamplePoint>().CalculateSamplingFrequency());
            Assert.Throws<ArgumentOutOfRangeException>(() => list.CalculateSamplingFrequency(100, 1));

            Assert.Same(list[5], list.AtTime(0.005));
            // AtTime returns the stored item itself, or null past the last time.
            Assert.Null(list.AtTime(1.0));
        }
    }
}
