/*
 * Round-trips data through the storage types. BlockList pages its blocks through each of three
 * converters, and CsvFileWriter and CsvFileReader write rows to one MemoryStream and read them
 * back, both plain and compressed. Each test writes data, reads it back and compares the result
 * with the input.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace ELTENOR.Library.Tests
{
    public class StorageTests
    {
        public static IEnumerable<object[]> Converters()
        {
            // The theory runs once for each converter, so every converter gets the same paging
            // checks.
            yield return new object[] { new DummyBlockListConverter<int>() };
            yield return new object[] { new CompressBlockListConverter<int>() };
            yield return new object[] { new BinaryFileBlockListConverter<int>() };
        }

        [Theory]
        [MemberData(nameof(Converters))]
        public void BlockList_PagesBlocksOutAndBack(IBlockListConverter<int> converter)
        {
            using (converter)
            using (var list = new BlockList<int>(converter, 4) { AvailableBlockLimit = 2, AvailableBlockLevel = 1 })
            {
                // With AvailableBlockLimit 2, most of the 13 blocks that hold 200 items are held
                // by the converter. Enumeration, GetRange and the indexer must bring them back.
                list.AddRange(Enumerable.Range(0, 200));
                Assert.Equal(13, list.BlockCount);
                Assert.True(list.AvailableBlockCount <= 2);
                Assert.Equal(Enumerable.Range(0, 200), list);
                Assert.Equal(Enumerable.Range(150, 20), list.GetRange(150, 20));
                Assert.Equal(37, list[37]);
                // Removing the first 40 items shifts the indexes down, so item 40 is now at index
                // 0.
                list.RemoveRange(0, 40);
                Assert.Equal(160, list.Count);
                Assert.Equal(40, list[0]);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Csv_RoundTrip(bool compressed)
        {
            // One field holds a comma and another holds quotes, so the writer must quote and
            // escape them; the empty field must come back empty.
            var rows = new[] { new CsvRow("Name", "Value, with comma", "say \"hi\""), new CsvRow("a", "", "3") };
            var stream = new MemoryStream();
            using (var writer = new CsvFileWriter(stream, compressed))
            {
                writer.WriteRow("# comment");
                foreach (var row in rows)
                    writer.WriteRow(row);
                Assert.Equal(3, writer.LineNumber);
            }
            stream.Position = 0;
            using (var reader = new CsvFileReader(stream, compressed))
            {
                var first = reader.ReadNextRow(true);
                Assert.Equal(rows[0], first);
                Assert.Equal(2, first.LineNumber);
                Assert.Equal(rows[1], reader.ReadNextRow());
                Assert.Null(reader.ReadNextRow());
            }
        }
    }
}
