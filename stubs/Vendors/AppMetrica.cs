// Stand-in for the Yandex AppMetrica SDK (global AppMetrica and IYandexAppMetrica): nothing is sent.
using UnityEngine;

public interface IYandexAppMetrica
{
    void ReportEvent(string message);
}

public class AppMetrica : MonoBehaviour
{
    private sealed class Sink : IYandexAppMetrica
    {
        public void ReportEvent(string message) { }
    }

    private static readonly IYandexAppMetrica instance = new Sink();

    public static IYandexAppMetrica Instance => instance;
}
