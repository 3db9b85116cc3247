// Singleton
public class Singleton<T> where T : Singleton<T>, new()
{
    protected static T m_instance;
    public static T Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new T();
            }

            return m_instance;
        }
    }
}
