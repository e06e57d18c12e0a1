/*
 * Checks GCodeSource both as a list and as a cursor. Add appends, Insert splices a list in before
 * the given index, and enumerating it with ToList leaves Current, MoveNext and Finished usable
 * from the first line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using S3GLib.GCode;
using Xunit;

namespace Tests
{
    public class GCodeSourceTests
    {
        [Fact]
        public void ForeachYieldsEveryLineAndInsertGoesWhereAsked()
        {
            GCodeSource source = new GCodeSource();
            source.Add("G90");
            source.Add("G1 X1");
            source.Add("M2");
            Assert.Equal(new[] { "G90", "G1 X1", "M2" }, source.ToList());

            // Index 1 puts both new lines before the old second line, in the order given.
            source.Insert(new List<String> { "G4 P1", "G4 P2" }, 1);
            Assert.Equal(new[] { "G90", "G4 P1", "G4 P2", "G1 X1", "M2" }, source.ToList());

            // The cursor is left where it was: on the first line.
            Assert.Equal("G90", source.Current);
            Assert.True(source.MoveNext());
            Assert.Equal("G4 P1", source.Current);
            // Runs the cursor to the end; Finished is expected to be true once MoveNext returns
            // false.
            while (source.MoveNext()) { }
            Assert.True(source.Finished());
        }
    }
}
