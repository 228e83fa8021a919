using Vector.Conversions.ByteStreams;

namespace Vector.Conversions.Intervals
{
    /// <summary>
    /// The failure type data of a fault code interval. Category bytes and failure type byte may
    /// be left null; I2PIntervalDtc then fills them from its lower limit.
    /// </summary>
    public class FailureTypeInfo
    {
        public FailureTypeInfo(string ftbText, string errorText, CodedByteStream failureCategoryBytes, byte? failureTypeByte)
        {
            FTBText = ftbText;
            ErrorText = errorText;
            FailureCategoryBytes = failureCategoryBytes;
            FailureTypeByte = failureTypeByte;
        }

        public string FTBText { get; private set; }
        public string ErrorText { get; private set; }
        public CodedByteStream FailureCategoryBytes { get; set; }
        public byte? FailureTypeByte { get; set; }
    }
}
