#version 330 core
in vec2 TexCoords;

out vec2 FragColor;

const float PI = 3.14159265;
const uint SAMPLES = 64u;

vec2 hammersley(uint i)
{
    uint bits = i;
    bits = (bits << 16u) | (bits >> 16u);
    bits = ((bits & 0x55555555u) << 1u) | ((bits & 0xAAAAAAAAu) >> 1u);
    bits = ((bits & 0x33333333u) << 2u) | ((bits & 0xCCCCCCCCu) >> 2u);
    bits = ((bits & 0x0F0F0F0Fu) << 4u) | ((bits & 0xF0F0F0F0u) >> 4u);
    bits = ((bits & 0x00FF00FFu) << 8u) | ((bits & 0xFF00FF00u) >> 8u);
    return vec2(float(i) / float(SAMPLES), float(bits) * 2.3283064365386963e-10);
}

// The scale and bias to F0 of the split-sum specular term, for cos(view angle) along x and
// roughness along y.
void main()
{
    float NdotV = TexCoords.x;
    float roughness = TexCoords.y;
    float a = roughness * roughness;
    float k = a / 2.0;
    vec3 V = vec3(sqrt(1.0 - NdotV * NdotV), 0.0, NdotV);

    vec2 result = vec2(0.0);
    for (uint i = 0u; i < SAMPLES; i++)
    {
        vec2 Xi = hammersley(i);
        float phi = 2.0 * PI * Xi.x;
        float cosTheta = sqrt((1.0 - Xi.y) / (1.0 + (a * a - 1.0) * Xi.y));
        float sinTheta = sqrt(1.0 - cosTheta * cosTheta);
        vec3 H = vec3(cos(phi) * sinTheta, sin(phi) * sinTheta, cosTheta);
        vec3 L = normalize(2.0 * dot(V, H) * H - V);
        float NdotL = max(L.z, 0.0);
        float NdotH = max(H.z, 0.0);
        float VdotH = max(dot(V, H), 0.0);
        if (NdotL > 0.0)
        {
            float G = NdotV / (NdotV * (1.0 - k) + k) * NdotL / (NdotL * (1.0 - k) + k);
            float visibility = G * VdotH / (NdotH * NdotV);
            float Fc = pow(1.0 - VdotH, 5.0);
            result += vec2((1.0 - Fc) * visibility, Fc * visibility);
        }
    }
    FragColor = result / float(SAMPLES);
}
