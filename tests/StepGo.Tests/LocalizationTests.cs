/*
 * Checks how ValueAttributeLocalization reads one tab- or comma-separated line into Code, IDPath,
 * Name and the translated name and help, and how FitLocalizationNameList hands matching lines, by
 * code and IDPath, to an attribute, its select lists and their nodes.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace StepGo.Tests
{
    // The profile's .<culture>.csv lines and how definitions take their names from them.
    public class LocalizationTests
    {
        [Fact]
        public void TabLineDropsQuotesAndTurnsBackslashRIntoNewLines()
        {
            // Leading single quotes are dropped, and the two characters backslash and r in the
            // help become Environment.NewLine.
            var loc = new ValueAttributeLocalization("'p\t'12\t'Speed\tVitesse\tline1\\rline2");
            Assert.Equal("p", loc.Code);
            Assert.Equal("12", loc.IDPath);
            Assert.Equal("Speed", loc.Name);
            Assert.Equal("Vitesse", loc.LocalizaName);
            Assert.Equal("line1" + Environment.NewLine + "line2", loc.LocalizaHelp);
        }

        [Fact]
        public void CommaLineWithoutHelpKeepsWhatItHas()
        {
            // The fourth field is empty and there is no fifth, so the name is empty text and the
            // help stays null.
            var loc = new ValueAttributeLocalization("'m,'3,'Current,");
            Assert.Equal("m", loc.Code);
            Assert.Equal("3", loc.IDPath);
            Assert.Equal("", loc.LocalizaName);
            Assert.Null(loc.LocalizaHelp);
        }

        [Fact]
        public void IDPathRunsThroughTheParents()
        {
            var pa = new ParameterAttribute(12);
            var list = new ParameterSelectList(0);
            pa.SelectList.Add(list);
            var node = new ParameterSelectNode(1);
            list.Nodes.Add(node);
            // IDPath joins the decimal ids from the top down: 12 then 0 gives 120, then 1 gives
            // 1201.
            Assert.Equal("120", list.IDPath);
            Assert.Equal("1201", node.IDPath);
        }

        [Fact]
        public void FitTakesTheLineOfTheSameCodeAndIDPathDownToTheNodes()
        {
            var pa = new ParameterAttribute(12) { Name = "Speed", Help = "help" };
            var list = new ParameterSelectList(0) { Name = "Mode" };
            pa.SelectList.Add(list);
            var node = new ParameterSelectNode(1) { Name = "Fast" };
            list.Nodes.Add(node);
            var lines = new List<ValueAttributeLocalization>
            {
                new ValueAttributeLocalization("m,12,Speed,Wrong code,x"),
                new ValueAttributeLocalization("p,13,Other,Wrong id,x"),
                new ValueAttributeLocalization("p,12,Speed,Vitesse,Aide"),
                new ValueAttributeLocalization("psn,1201,Fast,Rapide,"),
            };

            // Only the p,12 line applies to the attribute: the m line has the wrong code and the
            // 13 line the wrong IDPath.
            pa.FitLocalizationNameList(lines);

            Assert.Equal("Vitesse", pa.LocalizationName);
            Assert.Equal("Aide", pa.LocalizationHelp);
            // No line carries the list's IDPath, so it keeps its own Name; the node takes the psn
            // line for 1201.
            Assert.Equal("Mode", list.LocalizationName);
            Assert.Equal("Rapide", node.LocalizationName);
        }
    }
}
