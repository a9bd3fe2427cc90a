#version 330 core
in vec3 WorldPos;

// The skybox, bound to unit 0.
uniform samplerCube environmentMap;

out vec4 FragColor;

const float PI = 3.14159265;

// The cosine-weighted mean of the sky over the half sphere around the normal.
void main()
{
    vec3 N = normalize(WorldPos);
    vec3 right = normalize(cross(abs(N.y) < 0.999 ? vec3(0.0, 1.0, 0.0) : vec3(1.0, 0.0, 0.0), N));
    vec3 up = cross(N, right);

    vec3 irradiance = vec3(0.0);
    float samples = 0.0;
    for (float phi = 0.0; phi < 2.0 * PI; phi += 0.1)
    {
        for (float theta = 0.0; theta < 0.5 * PI; theta += 0.1)
        {
            vec3 t = vec3(sin(theta) * cos(phi), sin(theta) * sin(phi), cos(theta));
            irradiance += texture(environmentMap, t.x * right + t.y * up + t.z * N).rgb * cos(theta) * sin(theta);
            samples++;
        }
    }
    FragColor = vec4(PI * irradiance / samples, 1.0);
}
