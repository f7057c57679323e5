/*
 * Checks Parameter's range test, where Min and Max are inclusive and equal limits turn it off, and
 * the text it shows for selecter parameters, where the first select list's BitMask and BitShift
 * cut a node id out of the value.
 */
using Xunit;

namespace StepGo.Tests
{
    // The rules behind the parameter grid and WriteParameter's range check.
    public class ParameterTests
    {
        private static Parameter Ranged(int min, int max, int value)
        {
            var p = new Parameter(new ParameterAttribute(1) { Min = min, Max = max });
            p.Value = value;
            return p;
        }

        [Fact]
        public void RangeLimitsAreInclusive()
        {
            Assert.Equal(Parameter.ValueRange.Normal, Ranged(0, 100, 100).IsRange);
            Assert.Equal(Parameter.ValueRange.Normal, Ranged(0, 100, 0).IsRange);
            Assert.Equal(Parameter.ValueRange.UpperLimit, Ranged(0, 100, 101).IsRange);
            Assert.Equal(Parameter.ValueRange.LowerLimit, Ranged(0, 100, -1).IsRange);
        }

        [Fact]
        public void EqualLimitsSwitchTheRangeOff()
        {
            // With Min equal to Max even 500 counts as in range.
            Assert.Equal(Parameter.ValueRange.Normal, Ranged(5, 5, 500).IsRange);
        }

        /// <summary>
        /// Builds a selecter whose first list takes bits 4 to 7 and holds nodes 0 to 2 named off,
        /// slow and fast.
        /// </summary>
        private static ParameterAttribute Selecter(ParameterSelectBond bond, int def)
        {
            var pa = new ParameterAttribute(2) { ViewType = ParameterViewType.Selecter, Bond = bond, Default = def };
            var list = new ParameterSelectList(0) { BitShift = 4, BitMask = 0xf0 };
            foreach (string name in new[] { "off", "slow", "fast" })
            {
                list.Nodes.Add(new ParameterSelectNode((uint)list.Nodes.Count) { LocalizationName = name });
            }
            pa.SelectList.Add(list);
            return pa;
        }

        [Fact]
        public void ValueSelectNamesTheNodeInTheFirstListsArea()
        {
            var p = new Parameter(Selecter(ParameterSelectBond.SingleSelect, 0));
            // 0x2f & 0xf0 is 0x20, which shifted by 4 gives node 2; 0x3f gives 3, which has no
            // node, so ? is shown.
            p.Value = 0x2f;
            Assert.Equal("fast", p.ValueSelect);
            p.Value = 0x3f;
            Assert.Equal("?", p.ValueSelect);
        }

        [Fact]
        public void ValueSelectIsEmptyForTextEditAndMultiSelect()
        {
            // A parameter with no ViewType set and one with a MultiSelect bond both give empty
            // text.
            Assert.Equal("", new Parameter(new ParameterAttribute(3)).ValueSelect);
            Assert.Equal("", new Parameter(Selecter(ParameterSelectBond.MultiSelect, 0)).ValueSelect);
        }

        [Fact]
        public void DefaultTextFollowsTheViewType()
        {
            Assert.Equal("7", new Parameter(new ParameterAttribute(3) { Default = 7 }).Default);
            Assert.Equal("slow", new Parameter(Selecter(ParameterSelectBond.SingleSelect, 0x10)).Default);
            // 0x10 picks node 1; 0x50 picks 5, which has no node, and unlike ValueSelect this
            // yields empty text, not ?.
            Assert.Equal("", new Parameter(Selecter(ParameterSelectBond.SingleSelect, 0x50)).Default);
        }
    }
}
