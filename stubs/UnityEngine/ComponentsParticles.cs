// Stand-in for UnityEngine (ParticleSystemModule): ParticleSystem plays and stops; its modules are views that keep what is set.
using System;

namespace UnityEngine
{
    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Mesh = 6, Circle = 10, Edge = 12, Rectangle = 18 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode; public float constantMin, constantMax, curveMultiplier; public AnimationCurve curveMin, curveMax;
            public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = constant; curveMultiplier = 1; curveMin = curveMax = null; }
            public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; curveMultiplier = 1; curveMin = curveMax = null; }
            public float constant { get => constantMax; set => constantMin = constantMax = value; }
            public float Evaluate(float time) => mode == ParticleSystemCurveMode.Curve && curveMax != null ? curveMax.Evaluate(time) * curveMultiplier : constantMax;
            public static implicit operator MinMaxCurve(float constant) => new(constant);
        }
        [Serializable]
        public struct MinMaxGradient
        {
            public Color colorMin, colorMax; public Gradient gradientMin, gradientMax;
            public MinMaxGradient(Color c) { colorMin = colorMax = c; gradientMin = gradientMax = null; }
            public MinMaxGradient(Color min, Color max) { colorMin = min; colorMax = max; gradientMin = gradientMax = null; }
            public Color color { get => colorMax; set => colorMin = colorMax = value; }
            public static implicit operator MinMaxGradient(Color c) => new(c);
        }
        public struct MainModule
        {
            internal ParticleSystem ps;
            public float duration { get => ps.m_Duration; set => ps.m_Duration = value; }
            public bool loop { get => ps.m_Loop; set => ps.m_Loop = value; }
            public bool playOnAwake { get => ps.m_PlayOnAwake; set => ps.m_PlayOnAwake = value; }
            public MinMaxCurve startLifetime { get => ps.m_StartLifetime; set => ps.m_StartLifetime = value; }
            public MinMaxCurve startSpeed { get => ps.m_StartSpeed; set => ps.m_StartSpeed = value; }
            public MinMaxCurve startSize { get => ps.m_StartSize; set => ps.m_StartSize = value; }
            public MinMaxGradient startColor { get => ps.m_StartColor; set => ps.m_StartColor = value; }
            public float simulationSpeed { get => ps.m_SimulationSpeed; set => ps.m_SimulationSpeed = value; }
        }
        public struct ShapeModule
        {
            internal ParticleSystem ps;
            public bool enabled { get => ps.m_ShapeEnabled; set => ps.m_ShapeEnabled = value; }
            public ParticleSystemShapeType shapeType { get => ps.m_ShapeType; set => ps.m_ShapeType = value; }
            public float radius { get => ps.m_Radius; set => ps.m_Radius = value; }
            public float angle { get => ps.m_Angle; set => ps.m_Angle = value; }
            public Vector3 position { get => ps.m_ShapePosition; set => ps.m_ShapePosition = value; }
            public Vector3 rotation { get => ps.m_ShapeRotation; set => ps.m_ShapeRotation = value; }
            public Vector3 scale { get => ps.m_ShapeScale; set => ps.m_ShapeScale = value; }
        }

        [SerializeField] float m_Duration = 5, m_SimulationSpeed = 1, m_Radius = 1, m_Angle = 25;
        [SerializeField] bool m_Loop = true, m_PlayOnAwake = true, m_ShapeEnabled = true;
        [SerializeField] MinMaxCurve m_StartLifetime = 5, m_StartSpeed = 5, m_StartSize = 1;
        [SerializeField] MinMaxGradient m_StartColor = Color.white;
        [SerializeField] ParticleSystemShapeType m_ShapeType = ParticleSystemShapeType.Cone;
        [SerializeField] Vector3 m_ShapePosition, m_ShapeRotation, m_ShapeScale = Vector3.one;
        [NonSerialized] bool playing, paused; [NonSerialized] float startedAt;

        public MainModule main => new() { ps = this };
        public ShapeModule shape => new() { ps = this };
        public float startLifetime { get => m_StartLifetime.constant; set => m_StartLifetime.constant = value; }
        public float startSpeed { get => m_StartSpeed.constant; set => m_StartSpeed.constant = value; }
        public float startSize { get => m_StartSize.constant; set => m_StartSize.constant = value; }
        public Color startColor { get => m_StartColor.color; set => m_StartColor.color = value; }
        public float duration => m_Duration;
        public bool loop { get => m_Loop; set => m_Loop = value; }
        /// <summary>
        /// Time is read from the scaled clock and simulationSpeed is ignored, while Unity advances
        /// the system's playback time by its simulation speed.
        /// </summary>
        public float time { get => playing ? Math.Min(m_Loop ? (Time.time - startedAt) % m_Duration : Time.time - startedAt, m_Duration) : 0; set => startedAt = Time.time - value; }
        public bool isPlaying => playing && !paused && (m_Loop || Time.time - startedAt < m_Duration + m_StartLifetime.constantMax);
        public bool isEmitting => isPlaying;
        public bool isPaused => paused;
        public bool isStopped => !isPlaying && !paused;
        public void Play() => Play(true);
        public void Play(bool withChildren) { if (!playing || paused) { if (!paused) startedAt = Time.time; playing = true; paused = false; } if (withChildren) foreach (var c in Children()) c.Play(false); }
        public void Stop() => Stop(true);
        /// <summary>
        /// Emission and the particles end together for either stop behaviour, while Unity's
        /// StopEmitting lets particles already emitted live out their lifetime.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) { playing = paused = false; if (withChildren) foreach (var c in Children()) c.Stop(false, stopBehavior); }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { if (playing) paused = true; if (withChildren) foreach (var c in Children()) c.Pause(false); }
        public void Clear() => Clear(true);
        /// <summary>
        /// Empty in this stub, while Unity removes every particle the system currently holds.
        /// </summary>
        public void Clear(bool withChildren) { }
        public bool IsAlive() => IsAlive(true);
        /// <summary>
        /// This is just isPlaying, so it turns false as soon as Stop is called, while Unity keeps
        /// reporting true while emitted particles remain.
        /// </summary>
        public bool IsAlive(bool withChildren) => isPlaying;
        ParticleSystem[] Children() { var all = GetComponentsInChildren<ParticleSystem>(true); return Array.FindAll(all, p => p != this); }
    }
}
