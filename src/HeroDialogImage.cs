/*
 * Holds a fixed table of dialog images, each with an id, width, height and offset, and looks
 * entries up by id. GetSize turns a match into a Vector2 and returns Vector2.zero for an unknown
 * id.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;


public static class HeroDialogImage
{
    public class Info
    {
        public Info(string id, float width, float height, float offset)
        {
            _id = id;
            _width = width;
            _height = height;
            _offset = offset;
        }
        string _id;
        float _width;
        float _height;
        float _offset;
        public string Id { get { return _id; } }
        public float Width { get { return _width; } }
        public float Height { get { return _height; } }
        public float Offset { get { return _offset; } }
    };
    static List<Info> _images = new List<Info> {
        new Info("WarDialog", 1345, 1206, 37.5f),
        new Info("RangerDialog", 800, 781, 51),
        new Info("PriestDialog", 802, 792, 20),
        new Info("MageDialog", 802, 792, 20)
    };

    public static Info GetInfo(string id)
    {
        // Linear, case-sensitive match on Id; returns null when nothing matches, and the first
        // entry if an id repeated.
        return _images.Find(a => a.Id == id);
    }

    public static Vector2 GetSize(string id)
    {
        Info info = GetInfo(id);
        if (info != null) return new Vector2(info.Width, info.Height);
        return Vector2.zero;
    }
}
