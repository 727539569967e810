/*
 * Element describes an equipped element through its blocks. Block supplies a filter predicate for
 * hiding non-standard blocks, and CellDataSheet extends Element with paging data and Kt factor
 * lists.
 */
using System.Collections.Generic;

namespace Basics.Entities
{
    public class Element
    {
        public IEnumerable<Block> Blocks { get; set; }
        public string EquippedElementDesignation { get; set; }
        public string TypeModule { get; set; }
        public string RangePartNumber { get; set; }
        public bool IsFloating { get; set; }
        public double RatedCapacity { get; set; }
        public decimal? RatedCapacitySun { get; set; }
    }

    public class Block
    {
        public bool StdCell { get; set; }
        public double BlockLength { get; set; }
        public int BlockIndex { get; set; }
        public double Length { get; set; }
        public string PartNumber { get; set; }

        /// <summary>
        /// Returns true for blocks to keep: with hideNonStd false every block passes, and with it
        /// true only StdCell blocks do. This suits Blocks.Where(b =&gt; Block.HideNonStdBlock(b,
        /// hide)). A null block throws only when hideNonStd is true, because the left operand
        /// short-circuits.
        /// </summary>
        public static bool HideNonStdBlock(Block block, bool hideNonStd)
        {
            return !hideNonStd || block.StdCell;
        }
    }

    public class CellDataSheet : Element
    {
        public Dictionary<string, int> MultiPaging { get; set; }
        public List<KtFactor> Performances { get; set; }
        public List<KtFactor> PerformancesCP { get; set; }
        public List<KtFactor> KtFactor { get; set; }
        public List<KtFactor> KtFactorCP { get; set; }
    }
}
