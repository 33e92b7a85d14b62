/*
 * Two enumerations with explicit int values, so casts to and from plain ints keep fixed numbers.
 */
namespace ELTENOR.AMTIProvider
{
    public enum AMTIProductType : int
    {
        Gen5 = 100,
        Optima = 300,
        IntegratedOptima = 400
    }

    public enum AMTIScaleEnum : int
    {
        Newtons = 0,
        Pounds = 1,
        Kilograms = 2
    };


}
