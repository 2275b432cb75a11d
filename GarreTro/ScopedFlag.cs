/*
 * Sets the caller's flag to initialState and keeps a copy in a one-element array; the finalizer
 * writes false there and the implicit bool conversion reads it.
 */
namespace GarreTro
{
    public class ScopedFlag
    {
        private bool[] m_refFlag = null;

        public ScopedFlag(ref bool flag, bool initialState = true)
        {
            flag = initialState;
            m_refFlag = new[] { flag };
        }

        ~ScopedFlag()
        {
            m_refFlag[0] = false;
        }

        public static implicit operator bool(ScopedFlag val) => val.m_refFlag[0];

        public override string ToString() => $"{m_refFlag[0]}";
    }
}
