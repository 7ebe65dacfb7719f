/* Stand-in for the IRIS USB driver DLL (lib/Dll_USB.dll), which is Windows-only. It hands each
 * request written with fWriteToAFP to the IRIS stand-in panel (stubs/IrisPanel) over loopback TCP,
 * port IRIS_PANEL_PORT (default 4001), and gives the reply back in the pieces fReadFromAFP asks
 * for; a read past the end returns 0. Mono maps the decorated names IRIS_USB.cs imports onto
 * these plain ones (dllmap in Medias/Medias.dll.config). */
#include <arpa/inet.h>
#include <netinet/in.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

static unsigned char reply[4096];
static int replyLength, replyRead;

static int receive(int s, unsigned char *buf, int len)
{
    int got = 0, n;
    while (got < len && (n = recv(s, buf + got, len - got, 0)) > 0)
        got += n;
    return got;
}

int fWriteToAFP(int len, char *data)
{
    const char *port = getenv("IRIS_PANEL_PORT");
    struct sockaddr_in panel;
    int s = socket(AF_INET, SOCK_STREAM, 0);
    memset(&panel, 0, sizeof panel);
    panel.sin_family = AF_INET;
    panel.sin_port = htons(port ? atoi(port) : 4001);
    panel.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    replyLength = replyRead = 0;
    if (s < 0) return 0;
    if (connect(s, (struct sockaddr *)&panel, sizeof panel) == 0 && send(s, data, len, 0) == len
        && receive(s, reply, 1) == 1)
        replyLength = 1 + receive(s, reply + 1, reply[0] + 2);
    close(s);
    return replyLength > 0 ? len : 0;
}

int fReadFromAFP(int len, char *data)
{
    int n = replyLength - replyRead;
    if (n > len) n = len;
    memcpy(data, reply + replyRead, n);
    replyRead += n;
    return n;
}
