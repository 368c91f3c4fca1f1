/*
 * Maps to table product and holds only its integer key.
 */
namespace Database.AppDbContextModels;

public partial class Product
{
    public int Id { get; set; }
}
