-- The critic's review: ProgressionAgentController calls calculateLine(score) once the critic has seen the painting
-- (context.score) and shows the returned text in the win panel.
function calculateLine(score)
    local s = context.score
    local lines
    if s.originality >= 0.5 then
        lines = { "대담한 새 목소리: 이런 건 처음 봅니다.", "대담하고 독창적이다. 이 도시가 화가를 찾았다." }
    else
        lines = { "익숙하지만 정직한 작품이다. 사람들이 분명 좋아한다.", "새로울 건 없지만 관객은 이 작품을 사랑한다." }
    end
    return random.line(lines) .. " " .. string.rep("*", random.intrange(3, 6)) .. " (" .. s.name .. ")"
end
