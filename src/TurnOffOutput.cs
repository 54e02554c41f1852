/*
 * Plain record of a trigger time, axis number and offset, held in public fields.
 */
namespace DorreNo
{
public class TurnOffOutput
{
	public System.DateTime vpdate_TriggeredTime;
	public int vpi_AxisNum;
	public int vpi_Offset;
    /// <summary>
    /// Leaves every field at its default: DateTime.MinValue and zero.
    /// </summary>
    public TurnOffOutput()
    {
    }
    public TurnOffOutput(System.DateTime vidate_TriggeredTime, int vii_AxisNum, int vii_Offset)
    {
        vpdate_TriggeredTime = vidate_TriggeredTime;
        vpi_AxisNum = vii_AxisNum;
        vpi_Offset = vii_Offset;
    }
}
}
