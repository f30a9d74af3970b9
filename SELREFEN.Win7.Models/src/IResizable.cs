/*
 * Contract for objects with read-write integer RowSpan and ColumnSpan; the interface puts no range
 * on either value.
 */
namespace SELREFEN.Win7.Models
{
    public interface IResizable
    {
        int RowSpan
        {
            get;
            set;
        }
        
        int ColumnSpan
        {
            get;
            set;
        }
    }
}
