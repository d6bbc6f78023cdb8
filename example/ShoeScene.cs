/*
 * Builds the shoe display scene in code. It creates a status UI, an IMU shoe object under an
 * offset parent, a rotation linker with the shoe as source and a separate transform as target, and
 * a Uduino manager bound to the given board. Board data goes to imu.ReadIMU. A connection updates
 * the UI, and a disconnection updates it and closes the app.
 */
using System.Reflection;
using Uduino;
using UnityEngine;
using UnityEngine.UI;

public static class ShoeScene
{
    public static (ReceiveIMUValues imu, UIManager ui) Build(UduinoDevice board)
    {
        AppClose app = new GameObject("App").AddComponent<AppClose>();
        UIManager ui = new GameObject("Status").AddComponent<UIManager>();
        ui.connectionStatus = ui.gameObject.AddComponent<Image>();
        ui.statusMessage = ui.gameObject.AddComponent<Text>();

        GameObject shoe = new GameObject("IMU Shoe");
        shoe.transform.SetParent(new GameObject("Shoe Offset").transform);
        // The shoe stays inactive while its UI fields are filled, so any Awake or OnEnable on
        // ReceiveIMUValues runs only at SetActive(true) below, after the fields are set.
        shoe.SetActive(false);
        ReceiveIMUValues imu = shoe.AddComponent<ReceiveIMUValues>();

        // Every public field of ReceiveIMUValues whose type is in UnityEngine.UI gets its own
        // GameObject, named after the field, carrying that component.
        foreach (FieldInfo field in typeof(ReceiveIMUValues).GetFields())
        {
            if (field.FieldType.Namespace == "UnityEngine.UI")
                field.SetValue(imu, new GameObject(field.Name).AddComponent(field.FieldType));
        }

        imu.cailbrationButton.image = imu.cailbrationButton.gameObject.AddComponent<Image>();
        shoe.SetActive(true);

        RotationLinker linker = new GameObject("Rotation Linker").AddComponent<RotationLinker>();
        linker.source = shoe.transform;
        linker.target = new GameObject("Shown Shoe").transform;

        GameObject uduino = new GameObject("Uduino");
        // The manager stays inactive until its three handlers are attached, so any event raised
        // from its Awake or OnEnable already reaches them.
        uduino.SetActive(false);
        UduinoManager manager = uduino.AddComponent<UduinoManager>();
        manager.board = board;
        manager.OnDataReceived += imu.ReadIMU;
        manager.OnBoardConnected += device => ui.connected();
        manager.OnBoardDisconnected += device =>
        {
            ui.disconnted();
            app.CloseApp();
        };
        uduino.SetActive(true);

        return (imu, ui);
    }
}
