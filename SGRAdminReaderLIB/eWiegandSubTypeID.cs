/*
 * Lists the Wiegand subtypes; the built-in formats use only Custom and Universal.
 */
namespace SGRAdminReaderLIB
{
    public enum eWiegandSubTypeID : int
    {
        CustomWiegand = 0,
        UniversalWiegand = 1,
        CorporateHID = 2
    }
}
