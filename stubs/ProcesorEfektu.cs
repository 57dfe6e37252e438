// Stand-in for MonoGame's effect compiler, which compiles an .fx for DesktopGL only on Windows (elsewhere
// it asks for Wine and Windows' D3DCompiler). Off Windows this processor packs a GLSL port of
// src/Content/Efekt.fx, the same computation step for step, into the MGFX format (version 10).
using System;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

namespace WczytywanieModelu
{
    [ContentProcessor(DisplayName = "Efekt (GLSL)")]
    public class ProcesorEfektu : EffectProcessor
    {
        // A matrix comes as its four columns: [0..3] WorldViewProjection, [4..7] World, [8..11] PrzeksztalceniaSwiata.
        const string ShaderWierzcholkow = @"
uniform vec4 vs_uniforms_vec4[12];
uniform vec4 posFixup;
attribute vec4 pozycja;
attribute vec3 normalna;
attribute vec2 wspolrzedne;
varying vec3 vNormalna;
varying vec3 vKierunek;
varying vec2 vWspolrzedne;
mat4 macierz(int i) { return mat4(vs_uniforms_vec4[i], vs_uniforms_vec4[i + 1], vs_uniforms_vec4[i + 2], vs_uniforms_vec4[i + 3]); }
void main()
{
    gl_Position = pozycja * macierz(0);
    vNormalna = (vec4(normalna, 0.0) * macierz(8)).xyz;
    vKierunek = vec3(0.0, 0.0, 2.5) - (pozycja * macierz(4)).xyz;
    vWspolrzedne = wspolrzedne;
    gl_Position.y = gl_Position.y * posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}";

        // [0] Color, [1].x TeksturowanieWlaczone.
        const string ShaderPikseli = @"
uniform vec4 ps_uniforms_vec4[2];
uniform sampler2D tekstura;
uniform sampler2D tekstura2;
varying vec3 vNormalna;
varying vec3 vKierunek;
varying vec2 vWspolrzedne;
void main()
{
    vec4 kolor = ps_uniforms_vec4[0];
    if (ps_uniforms_vec4[1].x != 0.0)
        kolor = mix(ps_uniforms_vec4[0], texture2D(tekstura, vWspolrzedne), texture2D(tekstura2, vWspolrzedne).a);
    float swiatlo = 0.2 + 0.8 * clamp(dot(normalize(vNormalna), normalize(vKierunek)), 0.0, 1.0);
    gl_FragColor = vec4(kolor.rgb * swiatlo, 1.0);
}";

        public override CompiledEffectContent Process(EffectContent input, ContentProcessorContext context)
        {
            if (OperatingSystem.IsWindows())
                return base.Process(input, context);
            var strumien = new MemoryStream();
            var w = new BinaryWriter(strumien);
            w.Write("MGFX"u8);
            w.Write((byte)10); w.Write((byte)0); w.Write(0x456B7466);

            // Constant buffers: name, size, then (parameter index, byte offset) pairs.
            w.Write(2);
            Bufor(w, "vs_uniforms_vec4", 192, 0, 0, 1, 64, 2, 128);
            Bufor(w, "ps_uniforms_vec4", 32, 3, 0, 4, 16);

            // Shaders: GLSL, samplers, constant buffers, vertex attributes (name, usage, index, location).
            w.Write(2);
            Shader(w, true, ShaderWierzcholkow);
            w.Write((byte)0); w.Write((byte)1); w.Write((byte)0); w.Write((byte)3);
            foreach (var (nazwa, uzycie) in new[] { ("pozycja", 0), ("normalna", 3), ("wspolrzedne", 2) })
            {
                w.Write(nazwa); w.Write((byte)uzycie); w.Write((byte)0); w.Write((short)0);
            }
            Shader(w, false, ShaderPikseli);
            w.Write((byte)2);
            foreach (var (nazwa, slot) in new[] { ("tekstura", 0), ("tekstura2", 1) })
            {
                w.Write((byte)0); w.Write((byte)slot); w.Write((byte)slot); w.Write(false); w.Write(nazwa); w.Write((byte)(5 + slot));
            }
            w.Write((byte)1); w.Write((byte)1); w.Write((byte)0);

            // Parameters: class (2 matrix, 1 vector, 0 scalar, 3 object), type (3 float, 1 bool, 7 texture).
            w.Write(7);
            Parametr(w, 2, 3, "WorldViewProjection", 4, 4);
            Parametr(w, 2, 3, "World", 4, 4);
            Parametr(w, 2, 3, "PrzeksztalceniaSwiata", 4, 4);
            Parametr(w, 1, 3, "Color", 1, 4);
            Parametr(w, 0, 1, "TeksturowanieWlaczone", 1, 1);
            Parametr(w, 3, 7, "Tekstura", 0, 0);
            Parametr(w, 3, 7, "Tekstura2", 0, 0);

            // One technique, one pass: vertex shader 0, pixel shader 1, no blend, depth or rasterizer state.
            w.Write(1); w.Write("Rysowanie"); w.Write(0);
            w.Write(1); w.Write("P0"); w.Write(0); w.Write(0); w.Write(1);
            w.Write(false); w.Write(false); w.Write(false);
            w.Write("MGFX"u8);
            return new CompiledEffectContent(strumien.ToArray());
        }

        static void Bufor(BinaryWriter w, string nazwa, short rozmiar, params int[] parametry)
        {
            w.Write(nazwa); w.Write(rozmiar); w.Write(parametry.Length / 2);
            for (int i = 0; i < parametry.Length; i += 2)
            {
                w.Write(parametry[i]); w.Write((ushort)parametry[i + 1]);
            }
        }

        static void Shader(BinaryWriter w, bool wierzcholkow, string glsl)
        {
            w.Write(wierzcholkow); w.Write(glsl.Length); w.Write(Encoding.ASCII.GetBytes(glsl));
        }

        static void Parametr(BinaryWriter w, byte klasa, byte typ, string nazwa, byte wiersze, byte kolumny)
        {
            w.Write(klasa); w.Write(typ); w.Write(nazwa); w.Write(""); w.Write(0);
            w.Write(wiersze); w.Write(kolumny); w.Write(0); w.Write(0);
            for (int i = 0; i < wiersze * kolumny; i++)
                w.Write(0f);
        }
    }
}
