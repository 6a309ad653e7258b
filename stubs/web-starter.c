/* Plain stand-in for web-starter, which is not part of this project: it runs until it is killed. */
#include <unistd.h>

int main(void)
{
    for (;;)
        pause();
}
