/*
 * Runs the shoe scene against a board on standard input and output, calling Host.Frame with a
 * 1/60-second step each loop and printing the status and axis texts until quitting clears the
 * flag.
 */
using System;
using Uduino;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        bool running = true;
        Application.quitting += () => running = false;

        (ReceiveIMUValues imu, UIManager ui) = ShoeScene.Build(new UduinoDevice(Console.In, Console.Out));

        while (running)
        {
            Host.Frame(1f / 60f);
            Console.WriteLine($"{ui.statusMessage.text}: x {imu.xTransform.text} y {imu.yTransform.text} z {imu.zTransform.text}");
        }
    }
}
