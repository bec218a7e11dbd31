/*
 * Holds the face id sent by the user with the given uid.
 */
using UnityEngine;

public class FaceMsg
{
    public string uid;
    public string faceId;
}
