/*
 * Contract for a holder of the current UnitSystem that can be told to switch to another.
 */
namespace SELREFEN.Win7.Models.Weather
{
    public interface IUnitConverter
    {
        UnitSystem CurrentUnit
        {
            get;
            set;
        }

        void SwitchScale(UnitSystem unit);        
    }
}
