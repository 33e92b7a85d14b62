/*
 * Checks small utilities one at a time: Base32 text, CRC16, natural string order and hashing, and
 * the fixed-size RingBuffer. It also covers ContentHash, selection tracking in
 * SelectableItemCollection and the refusal of a wrong code by CodeGenerator. Each test uses fixed
 * inputs whose expected results are written out.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Xunit;

namespace ELTENOR.Library.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void Base32_RoundTripsAndRejectsForeignCharacters()
        {
            var data = Enumerable.Range(0, 16).Select(i => (byte)(i * 37 + 5)).ToArray();
            string text = Base32.ToBase32String(data);
            // 16 bytes are 128 bits, which take 26 characters of 5 bits each. Grouped in fives,
            // that makes 6 groups joined by 5 dashes, the first dash at index 5.
            Assert.Equal(26 + 5, text.Length);
            Assert.Equal('-', text[5]);
            // Decoding must accept lower case. The next line encodes with false, and that text
            // must still decode to 0xFF.
            Assert.Equal(data, Base32.FromBase32String(text.ToLower()));
            Assert.Equal(new byte[] { 0xFF }, Base32.FromBase32String(Base32.ToBase32String(new byte[] { 0xFF }, false)));
            Assert.Throws<ArgumentException>(() => Base32.FromBase32String("ABCL"));
        }

        [Fact]
        public void CRC16_CcittX25()
        {
            // 0x906E is the well-known CRC-16/X-25 check value for "123456789", and empty input
            // gives two zero bytes. The string overload returns the same two bytes as characters:
            // 0x90 and 'n' (0x6E).
            Assert.Equal(new byte[] { 0x90, 0x6E }, CRC.CRC16(System.Text.Encoding.ASCII.GetBytes("123456789")));
            Assert.Equal(new byte[] { 0, 0 }, CRC.CRC16(new byte[0]));
            Assert.Equal("\u0090n", CRC.CRC16("123456789"));
        }

        [Fact]
        public void StringUtils_NaturalSortAndHash()
        {
            // Numbers compare by value, and the space in "file 9" does not move it before
            // "file2a". The 11-digit number on the next line is past the int range and must still
            // compare as larger.
            var sorted = new[] { "file10", "file 9", "file2b", "file2a", "a" }.OrderBy(s => s, System.Collections.Generic.Comparer<string>.Create(StringUtils.CompareNatural)).ToArray();
            Assert.Equal(new[] { "a", "file2a", "file2b", "file 9", "file10" }, sorted);
            Assert.True("x99999999999".CompareToNatural("x1") > 0);
            // The second argument of Hash is placed before the text, and replaceEmpty is hashed in
            // place of an empty string.
            Assert.Equal("x".Hash("s"), "sx".Hash());
            Assert.Equal("".Hash(replaceEmpty: "e"), "e".Hash());
            Assert.Equal(28, "value".Hash().Length);
        }

        [Fact]
        public void RingBuffer_FifoWrapsAndRefusesOverflow()
        {
            var ring = new RingBuffer<int>(3);
            ring.Put(1); ring.Put(2); ring.Put(3);
            // Capacity stays at 3: a full buffer refuses Put, and an empty one refuses Get.
            Assert.Throws<InvalidOperationException>(() => ring.Put(4));
            Assert.Equal(1, ring.Get());
            ring.Put(4);
            Assert.Equal(new[] { 2, 3, 4 }, ring.ToArray());
            // Indexes count from the oldest item, after the wrap as before it.
            Assert.Equal(3, ring[1]);
            Assert.Equal(2, ring.Get());
            Assert.Equal(3, ring.Get());
            Assert.Equal(4, ring.Get());
            Assert.True(ring.IsEmpty());
            Assert.Throws<InvalidOperationException>(() => ring.Get());

            // an index addresses the same item whether it is read or written
            var partial = new RingBuffer<int>(3);
            partial.Put(1); partial.Put(2); partial.Get();
            partial[0] = 5;
            Assert.Equal(5, partial.Get());
        }

        [Fact]
        public void ContentHash_IgnoresOrderAndDoesNotOverflow()
        {
            // The values sit at the int limit, so combining them must not overflow, and both
            // orders must give the same hash.
            var list = new System.Collections.Generic.List<int> { int.MaxValue, 1 };
            Assert.Equal(list.ContentHash(), new System.Collections.Generic.List<int> { 1, int.MaxValue }.ContentHash());
        }

        [Fact]
        public void SelectableItemCollection_TracksSelection()
        {
            var items = new SelectableItemCollection<SelectableItem<int>>();
            var changed = new System.Collections.Generic.List<string>();
            ((INotifyPropertyChanged)items).PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            var first = new SelectableItem<int>();
            items.AddRange(new[] { first, new SelectableItem<int>() });
            Assert.False(items.HasSelection);
            first.IsSelected = true;
            Assert.Equal(1, items.SelectedCount);
            Assert.True(items.HasSelection);
            Assert.Contains(nameof(items.SelectedCount), changed);
            // Once removed, the item no longer reports to the collection: a later change raises
            // nothing and leaves SelectedCount at 0.
            items.Remove(first);
            changed.Clear();
            first.IsSelected = false;
            Assert.Empty(changed);
            Assert.Equal(0, items.SelectedCount);
        }

        [Fact]
        public void CodeGenerator_RefusesWrongCode()
        {
            var generator = new CodeGenerator("ABCDE-FGHJK-MNPQR");
            // A code that does not match the generator's key must be refused, with a message
            // starting with "Invalid".
            var refused = Assert.ThrowsAny<Exception>(() => generator.DecryptActivationCode("AAAAA-BBBBB-CCCCC-DDDDD-EEEEE", out _, out _));
            Assert.StartsWith("Invalid", refused.Message);
        }
    }
}
