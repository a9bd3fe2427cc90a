#version 330 core
layout (location = 0) in vec3 aPos;

uniform mat4 projection;
uniform mat4 view;

out vec3 TexCoords;

void main()
{
    TexCoords = aPos;
    // w as depth puts the sky on the far plane.
    gl_Position = (projection * view * vec4(aPos, 1.0)).xyww;
}
