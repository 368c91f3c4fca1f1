/*
 * Maps to table serial_tracker. OnModelCreating makes Prefix unique and limits it to 50
 * characters, and DigitCount is a signed byte.
 */
namespace Database.AppDbContextModels;

public partial class SerialTracker
{
    public int Id { get; set; }
    public string Prefix { get; set; } = null!;
    public int LastNumber { get; set; }
    public sbyte DigitCount { get; set; }
    public bool DelFg { get; set; }
    public DateTime CreatedDate { get; set; }
    public DateTime? ModifiedDate { get; set; }
}
