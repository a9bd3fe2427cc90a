#version 330 core
in vec3 WorldPos;
in vec3 Normal;
in vec2 TexCoords;
in vec4 LightSpacePos;

uniform vec3 ambient;
uniform vec3 albedo;
uniform float metallic;
uniform float roughness;

uniform vec3 lightDir;
uniform vec3 lightColor;
uniform vec3 camPos;

uniform sampler2DShadow shadowMap;
uniform samplerCube irradianceMap;
uniform samplerCube prefilterMap;
uniform sampler2D brdfLUT;

out vec4 FragColor;

const float PI = 3.14159265;

vec3 fresnel(float cosTheta, vec3 F0, float rough)
{
    return F0 + (max(vec3(1.0 - rough), F0) - F0) * pow(1.0 - cosTheta, 5.0);
}

// 1 where the light reaches the fragment, 0 in shadow.
float lit(vec3 N, vec3 L)
{
    vec3 p = LightSpacePos.xyz / LightSpacePos.w * 0.5 + 0.5;
    if (p.z > 1.0)
        return 1.0;
    return texture(shadowMap, vec3(p.xy, p.z - max(0.005 * (1.0 - dot(N, L)), 0.0005)));
}

void main()
{
    // Colours are given in sRGB; lighting works in linear values.
    vec3 base = pow(albedo, vec3(2.2));
    vec3 N = normalize(Normal);
    vec3 V = normalize(camPos - WorldPos);
    vec3 L = normalize(-lightDir);
    vec3 H = normalize(V + L);
    float NdotV = max(dot(N, V), 0.0);
    float NdotL = max(dot(N, L), 0.0);
    vec3 F0 = mix(vec3(0.04), base, metallic);

    // Cook-Torrance: GGX distribution, Smith geometry, Schlick fresnel.
    float a2 = pow(roughness, 4.0);
    float d = dot(N, H) * dot(N, H) * (a2 - 1.0) + 1.0;
    float D = a2 / (PI * d * d);
    float k = (roughness + 1.0) * (roughness + 1.0) / 8.0;
    float G = NdotV / (NdotV * (1.0 - k) + k) * NdotL / (NdotL * (1.0 - k) + k);
    vec3 F = fresnel(max(dot(H, V), 0.0), F0, 0.0);
    vec3 specular = D * G * F / (4.0 * NdotV * NdotL + 0.0001);
    vec3 kD = (1.0 - F) * (1.0 - metallic);
    vec3 Lo = (kD * base / PI + specular) * lightColor * NdotL * lit(N, L);

    // Image based light from the irradiance, prefilter and BRDF maps.
    F = fresnel(NdotV, F0, roughness);
    kD = (1.0 - F) * (1.0 - metallic);
    vec3 diffuse = texture(irradianceMap, N).rgb * base;
    vec2 brdf = texture(brdfLUT, vec2(NdotV, roughness)).rg;
    vec3 reflection = textureLod(prefilterMap, reflect(-V, N), roughness * 4.0).rgb * (F * brdf.x + brdf.y);
    vec3 color = (kD * diffuse + reflection) * ambient + Lo;

    color = color / (color + vec3(1.0));
    FragColor = vec4(pow(color, vec3(1.0 / 2.2)), 1.0);
}
