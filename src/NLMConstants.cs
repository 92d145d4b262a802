/*
 * Cost values combine one low type bit with high state flags, so a roaming variable connection
 * reads 0x40004; a second enum names changed connection properties.
 */
namespace NETWORKLIST
{
    public enum NLM_CONNECTION_COST
    {
        NLM_CONNECTION_COST_APPROACHINGDATALIMIT = 0x80000,
        NLM_CONNECTION_COST_CONGESTED = 0x20000,
        NLM_CONNECTION_COST_FIXED = 2,
        NLM_CONNECTION_COST_OVERDATALIMIT = 0x10000,
        NLM_CONNECTION_COST_ROAMING = 0x40000,
        NLM_CONNECTION_COST_UNKNOWN = 0,
        NLM_CONNECTION_COST_UNRESTRICTED = 1,
        NLM_CONNECTION_COST_VARIABLE = 4
    }

    public enum NLM_CONNECTION_PROPERTY_CHANGE
    {
        NLM_CONNECTION_PROPERTY_CHANGE_AUTHENTICATION = 1
    }
}
