#version 330 core
in vec3 WorldPos;

// The skybox, bound to unit 0.
uniform samplerCube environmentMap;
uniform float roughness;

out vec4 FragColor;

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

// A GGX-distributed half vector around N.
vec3 importanceSampleGGX(vec2 Xi, vec3 N)
{
    float a = roughness * roughness;
    float phi = 2.0 * PI * Xi.x;
    float cosTheta = sqrt((1.0 - Xi.y) / (1.0 + (a * a - 1.0) * Xi.y));
    float sinTheta = sqrt(1.0 - cosTheta * cosTheta);
    vec3 up = abs(N.z) < 0.999 ? vec3(0.0, 0.0, 1.0) : vec3(1.0, 0.0, 0.0);
    vec3 tangent = normalize(cross(up, N));
    vec3 bitangent = cross(N, tangent);
    return normalize(tangent * cos(phi) * sinTheta + bitangent * sin(phi) * sinTheta + N * cosTheta);
}

// The sky as seen in a mirror of the given roughness, with the view along the normal.
void main()
{
    vec3 N = normalize(WorldPos);
    vec3 color = vec3(0.0);
    float weight = 0.0;
    for (uint i = 0u; i < SAMPLES; i++)
    {
        vec3 H = importanceSampleGGX(hammersley(i), N);
        vec3 L = normalize(2.0 * dot(N, H) * H - N);
        float NdotL = dot(N, L);
        if (NdotL > 0.0)
        {
            color += texture(environmentMap, L).rgb * NdotL;
            weight += NdotL;
        }
    }
    FragColor = vec4(color / weight, 1.0);
}
