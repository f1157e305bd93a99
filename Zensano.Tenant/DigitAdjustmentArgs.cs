/*
 * Describes one edit to a sequence of digits: adding a digit, removing one, or replacing the digit
 * at an index. Instances come only from the three factory methods.
 */
namespace Zensano.Tenant
{
    public class DigitAdjustmentArgs
    {
        public enum AdjustmentType
        {
            Addition,
            Removal,
            Replacing
        }

        private DigitAdjustmentArgs(int? newDigit, AdjustmentType type, int? index = null)
        {
            _internalValue = newDigit;
            _internalIndex = index;

            Type = type;
        }

        public static DigitAdjustmentArgs AsAddition(int newDigit)
        {
            return new DigitAdjustmentArgs(newDigit, AdjustmentType.Addition);
        }

        public static DigitAdjustmentArgs AsRemoval()
        {
            return new DigitAdjustmentArgs(null, AdjustmentType.Removal);
        }

        public static DigitAdjustmentArgs AsReplacing(int newDigit, int index)
        {
            return new DigitAdjustmentArgs(newDigit, AdjustmentType.Replacing, index);
        }

        public AdjustmentType Type { get; }

        private int? _internalValue { get; set; }
        /// <summary>
        /// Casts the stored nullable, so reading Value on a removal throws
        /// InvalidOperationException.
        /// </summary>
        public int Value
        {
            get { return (int)_internalValue; }
        }
        private int? _internalIndex { get; set; }
        /// <summary>
        /// Only AsReplacing stores an index, so Index can be read only for replacements.
        /// </summary>
        public int Index
        {
            get { return (int)_internalIndex; }
        }
    }
}
