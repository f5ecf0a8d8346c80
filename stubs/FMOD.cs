// Stand-in for FMOD's Unity integration (FMOD.Studio, FMODUnity): no sound is made; it prints what plays
// and keeps it, and keeps each bus's volume.
using System;
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    public class Bus
    {
        public float volume = 1f;
        public void setVolume(float volume) => this.volume = volume;
    }

    // What an event instance's handles point at
    public class EventPlayback
    {
        public string path;
        public bool playing, released;
    }

    public struct EventInstance
    {
        private EventPlayback _playback;

        internal EventInstance(EventPlayback playback) => _playback = playback;

        public bool isValid() => _playback != null && !_playback.released;

        public void start()
        {
            _playback.playing = true;
            Console.WriteLine($"FMOD: {_playback.path} started");
        }

        /// <summary>
        /// The mode is ignored and playback stops at once, where FMOD lets ALLOWFADEOUT fade the
        /// sound out.
        /// </summary>
        public void stop(STOP_MODE mode)
        {
            _playback.playing = false;
            Console.WriteLine($"FMOD: {_playback.path} stopped");
        }

        public void release() => _playback.released = true;

        public void clearHandle() => _playback = null;
    }
}

namespace FMODUnity
{
    public struct EventReference
    {
        public string Path;
    }

    public static class RuntimeManager
    {
        private static readonly Dictionary<string, Bus> Buses = new Dictionary<string, Bus>();
        public static readonly List<(string path, Vector3 position)> playedOneShots = new List<(string, Vector3)>();
        public static readonly List<EventPlayback> instances = new List<EventPlayback>();

        // One bus per path
        public static Bus GetBus(string path)
        {
            if (!Buses.TryGetValue(path, out Bus bus)) Buses[path] = bus = new Bus();
            return bus;
        }

        public static void PlayOneShot(EventReference eventReference, Vector3 position)
        {
            Console.WriteLine($"FMOD: {eventReference.Path} played at {position}");
            playedOneShots.Add((eventReference.Path, position));
        }

        public static EventInstance CreateInstance(EventReference eventReference)
        {
            EventPlayback playback = new EventPlayback { path = eventReference.Path };
            instances.Add(playback);
            return new EventInstance(playback);
        }

        internal static void Reset()
        {
            Buses.Clear();
            playedOneShots.Clear();
            instances.Clear();
        }
    }
}
