// Stand-in for the Yandex AppMetrica SDK (global AppMetrica and IYandexAppMetrica): nothing is sent; each
// reported event is recorded in AppMetrica.Reported for tests to read.
using System.Collections.Generic;
using UnityEngine;

public interface IYandexAppMetrica
{
    void ReportEvent(string message);
}

public class AppMetrica : MonoBehaviour
{
    private sealed class Recorder : IYandexAppMetrica
    {
        public void ReportEvent(string message) => Reported.Add(message);
    }

    public static readonly List<string> Reported = new List<string>();

    private static readonly IYandexAppMetrica instance = new Recorder();

    public static IYandexAppMetrica Instance => instance;
}
