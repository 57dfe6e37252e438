// The model lit from the camera's starting position, in Color or with Tekstura laid over it.
float4x4 WorldViewProjection;
float4x4 World;
float4x4 PrzeksztalceniaSwiata;
float4 Color;
bool TeksturowanieWlaczone;
texture Tekstura;
texture Tekstura2;
sampler ProbnikTekstury = sampler_state { Texture = <Tekstura>; };
sampler ProbnikTekstury2 = sampler_state { Texture = <Tekstura2>; };

struct Wierzcholek
{
    float4 Pozycja : SV_POSITION;
    float3 Normalna : TEXCOORD0;
    float3 Kierunek : TEXCOORD1;
    float2 Wspolrzedne : TEXCOORD2;
};

Wierzcholek ShaderWierzcholkow(float4 pozycja : POSITION0, float3 normalna : NORMAL0, float2 wspolrzedne : TEXCOORD0)
{
    Wierzcholek wynik;
    wynik.Pozycja = mul(pozycja, WorldViewProjection);
    wynik.Normalna = mul(normalna, (float3x3)PrzeksztalceniaSwiata);
    wynik.Kierunek = float3(0, 0, 2.5) - mul(pozycja, World).xyz;
    wynik.Wspolrzedne = wspolrzedne;
    return wynik;
}

float4 ShaderPikseli(Wierzcholek wejscie) : COLOR0
{
    float4 kolor = Color;
    if (TeksturowanieWlaczone)
        kolor = lerp(Color, tex2D(ProbnikTekstury, wejscie.Wspolrzedne), tex2D(ProbnikTekstury2, wejscie.Wspolrzedne).a);
    float swiatlo = 0.2 + 0.8 * saturate(dot(normalize(wejscie.Normalna), normalize(wejscie.Kierunek)));
    return float4(kolor.rgb * swiatlo, 1);
}

technique Rysowanie
{
    pass P0
    {
        VertexShader = compile vs_3_0 ShaderWierzcholkow();
        PixelShader = compile ps_3_0 ShaderPikseli();
    }
}
